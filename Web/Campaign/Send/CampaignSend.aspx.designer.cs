public partial class Campaign_Send_CampaignSend
{
    protected global::System.Web.UI.ScriptManager MainScriptManager;

    protected global::Telerik.Web.UI.RadTabStrip TargetingTabStrip;

    protected global::System.Web.UI.WebControls.CheckBox UseTraceCheckBox;

    protected global::System.Web.UI.WebControls.TextBox TraceURLTextBox;

    protected global::System.Web.UI.WebControls.TextBox TestToAddrTextBox;

    protected global::System.Web.UI.WebControls.RadioButton SendType1Radio;

    protected global::System.Web.UI.WebControls.RadioButton SendType2Radio;

    protected global::Telerik.Web.UI.RadDateTimePicker ScheduleDateTimePicker;

    protected global::System.Web.UI.WebControls.Button PrevButton;

    protected global::System.Web.UI.WebControls.Button SaveButton;

    protected global::System.Web.UI.WebControls.Button SendButton;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
