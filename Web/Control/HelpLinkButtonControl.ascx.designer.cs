public partial class Control_HelpLinkButtonControl
{
    protected global::System.Web.UI.WebControls.PlaceHolder HelpLinkButton;
}
