public partial class Campaign_Report_ErrorEmail
{
    protected global::System.Web.UI.ScriptManager MainScriptManager;

    protected global::Control_TitleControl PageTitle;

    protected global::System.Web.UI.WebControls.Label CampaignLabel;

    protected global::System.Web.UI.WebControls.Panel FilterPanel;

    protected global::Telerik.Web.UI.RadDatePicker BeginDatePicker;

    protected global::Telerik.Web.UI.RadDatePicker EndDatePicker;

    protected global::System.Web.UI.WebControls.CheckBox NoRangeCheckBox;

    protected global::System.Web.UI.WebControls.Button ApplyButton;

    protected global::System.Web.UI.WebControls.HyperLink ReportLink;

    protected global::System.Web.UI.WebControls.HyperLink ExportLink;

    protected global::System.Web.UI.WebControls.LinkButton DelFailedMailLink;

    protected global::Telerik.Web.UI.RadGrid LogGrid;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
