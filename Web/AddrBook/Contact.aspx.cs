/*
 * Lists, filters, pages and deletes the contacts of one address book in a Telerik RadGrid.
 * Page_Load reads the book's Guid from the request into _addrBook, and the grid handlers use it to
 * scope every query. NeedDataSource builds a filter from the two text boxes and asks the
 * stored-procedure layer for one page plus a total count. The Apply button, the delete command and
 * client AJAX requests all end in Rebind, which raises NeedDataSource again.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Profile;
using Telerik.Web.UI;

/// <summary>
/// Contact의 요약 설명입니다.
/// </summary>
public class AddrBook_Contact : System.Web.UI.Page, IRequiresSessionState  
{
    protected RadCodeBlock cb0;
    protected RadCodeBlock cb1;
    protected ScriptManager MainScriptManager;
    protected Control_TitleControl PageTitle;
    protected Control_HelpLinkButtonControl HelpLinkButtonControl1;
    protected TextBox FilterNameTextBox;
    protected TextBox FilterEmailTextBox;
    protected TextBox PageSizeTextBox;
    protected Button ApplyButton;
    protected RadGrid ContactGrid;
    protected RadAjaxManager RadAjaxManager;
    protected RadWindow ContactWindow;
    protected HtmlForm form1;

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    /// <summary>
    /// Set on every request in Page_Load; it is not kept in view state between requests.
    /// </summary>
    protected Guid _addrBook;

    protected void Page_Load(object sender, EventArgs e)
    {
        _addrBook = WebParam.GetGuidParamValue("addrBook");
    }

    protected void ContactGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        // A name filter replaces this default, while an email filter is appended to whatever is
        // already here. For example, name "Kim" with no email gives "c_name LIKE '%Kim%' AND", and
        // single quotes in the input are doubled.
        string filter = "1=1 AND";
        if (FilterNameTextBox.Text != "")
            filter = String.Format("c_name LIKE '%{0}%' AND", FilterNameTextBox.Text.Replace("'", "''"));
        if (FilterEmailTextBox.Text != "")
            filter += String.Format(" c_email LIKE '%{0}%' AND", FilterEmailTextBox.Text.Replace("'", "''"));
        int pageSize;
        // Text that is not a number keeps the grid's current page size.
        if (int.TryParse(PageSizeTextBox.Text, out pageSize))
            ContactGrid.PageSize = pageSize;

        DataSet ds = TABS.Mailer.StgBase.Tmsp.ContactSelectPage(conn, _addrBook, ContactGrid.CurrentPageIndex, ContactGrid.PageSize, filter);
        // Table 0 holds the total row count in its first cell, which must be an int.
        // VirtualItemCount lets the grid page over the whole set while table 1 holds only the
        // current page.
        ContactGrid.MasterTableView.VirtualItemCount = (int)ds.Tables[0].Rows[0][0];

        ContactGrid.DataSource = ds.Tables[1];
    }

    protected void ContactGrid_DeleteCommand(object source, GridCommandEventArgs e)
    {
        // The key comes from the grid's DataKeyValues at the row's index, not from the row's
        // visible cells.
        int c_id = (int)((Hashtable)e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex])["c_id"];
        
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        try
        {
            conn.Open();
            TABS.Mailer.StgBase.Tmsp.ContactDelete(conn, null, _addrBook, c_id);
        }
        finally
        {
            // Runs even when the delete throws, so the connection is always closed.
            conn.Close();
        }

        ContactGrid.Rebind();
    }
    
    
    protected void RadAjaxManager_AjaxRequest(object sender, AjaxRequestEventArgs e)
    {
        string arg = e.Argument;
        
        // Both recognised arguments only rebind the grid, and any other argument is ignored.
        if (arg == "InsertContact")
        {
            ContactGrid.Rebind();
        }
        else if (arg == "RebindContact")
        {
            ContactGrid.Rebind();
        }
    }

    protected void ApplyButton_Click(object sender, EventArgs e)
    {
        // Returning to the first page keeps a narrower filter from leaving the grid on a page past
        // the new end.
        ContactGrid.CurrentPageIndex = 0;
        ContactGrid.Rebind();
    }
    
    protected string GetContactEdit(int contact)
    {
        // The contact id is placed in a client-side EditContact call, which handles the actual
        // editing.
        return String.Format("<a href=\"javascript:EditContact('{0}');\" alt=\"수정\"><img src=\"../Images/AddrBook/modify_16.gif\" alt=\"수정\" style=\"border: 0\" /></a>", contact);
    }
}
