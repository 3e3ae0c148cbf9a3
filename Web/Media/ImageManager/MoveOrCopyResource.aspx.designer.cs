public partial class Media_ImageManager_MoveOrCopyResource
{
    protected System.Web.UI.ScriptManager MainScriptManager;

    protected System.Web.UI.WebControls.Label PageTitle;

    protected Telerik.Web.UI.RadToolBar AddrBookToolBar;

    protected Telerik.Web.UI.RadTreeView ResourceTreeView;

    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
