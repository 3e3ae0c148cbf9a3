public partial class Campaign_Send_CampaignList
{
    protected global::Control_TitleControl PageTitle;

    protected global::Control_HelpLinkButtonControl HelpLinkButtonControl1;

    protected global::Telerik.Web.UI.RadGrid SendCampaign;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
