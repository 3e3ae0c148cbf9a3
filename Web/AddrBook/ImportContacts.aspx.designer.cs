public partial class AddrBook_ImportContacts
{
    protected global::Telerik.Web.UI.RadToolBar DomainConnToolBar;

    protected global::System.Web.UI.WebControls.FileUpload FileUpload;

    protected global::Telerik.Web.UI.RadProgressArea UploadProgressArea;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
