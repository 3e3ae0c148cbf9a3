public partial class Campaign_Send_SendProperties
{
    protected global::System.Web.UI.ScriptManager MainScriptManager;

    protected global::Control_TitleControl CampaignTitle;

    protected global::Control_HelpLinkButtonControl HelpLinkButtonControl1;

    protected global::System.Web.UI.WebControls.Label CampaignNoLabel;

    protected global::System.Web.UI.WebControls.Label CampaignNameLabel;

    protected global::System.Web.UI.WebControls.Label CampaignDescLabel;

    protected global::System.Web.UI.WebControls.Label CampaignIDLabel;

    protected global::System.Web.UI.WebControls.Label CreateTimeLabel;

    protected global::System.Web.UI.WebControls.Label StatusLabel;

    protected global::System.Web.UI.WebControls.Button ChangeStatusButton;

    protected global::System.Web.UI.WebControls.Panel NoticePanel;

    protected global::System.Web.UI.WebControls.LinkButton MoveToTargetingLink;

    protected global::Control_TitleControl DatabaseTitle;

    protected global::System.Web.UI.WebControls.Label DatabaseUsageLabel;

    protected global::System.Web.UI.WebControls.Label SendQueueUsageLabel;

    protected global::System.Web.UI.WebControls.Label LogUsageLabel;

    protected global::System.Web.UI.Timer SendQTimer;

    protected global::System.Web.UI.WebControls.Label SendQueueSizeLabel;

    protected global::System.Web.UI.UpdatePanel SendUpdatePanel;

    protected global::System.Web.UI.Timer SendQTimer2;

    protected global::System.Web.UI.WebControls.Label LogQueueSizeLabel;

    protected global::System.Web.UI.UpdatePanel SendUpdatePanel2;

    protected global::System.Web.UI.WebControls.Button RefreshButton;

    protected global::Control_TitleControl EvtLogTitle;

    protected global::Telerik.Web.UI.RadGrid EventLogGrid;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
