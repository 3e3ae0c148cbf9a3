/*
 * Lists relay campaigns in a RadGrid and shows each campaign's reserved database space.
 * NeedDataSource binds the grid to the campaigns that Tmsp returns for type 2. ItemDataBound then
 * reads each data row's c_no and fills its DatabaseUsageLabel by summing the KB figures from three
 * tables returned by Tmsp.SpaceUsed. Two helpers return status text and link markup for display.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using TABS.Mailer.StgBase;
using Telerik.Web.UI;

public class Campaign_Relay_CampaignList : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected ScriptManager MainScriptManager;
    protected Control_TitleControl PageTitle;
    protected Control_HelpLinkButtonControl HelpLinkButtonControl1;
    protected RadGrid RelayCampaign;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    protected void RelayCampaign_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        DataSet ds = Tmsp.CampaignSelectByType2(conn, 2);
        RelayCampaign.DataSource = ds;
    }

    protected void RelayCampaign_ItemDataBound(object sender, GridItemEventArgs e)
    {
        //캠페인 목록에 용량 표시
        GridItem item = e.Item;
        // Header, footer and other item types carry no DataRowView, so only data rows are handled.
        if (item.ItemType == GridItemType.AlternatingItem || item.ItemType == GridItemType.Item)
        {
            DataRowView rowView = item.DataItem as DataRowView;
            // The c_no column must hold a boxed int, or this cast throws.
            int cno = (int)rowView.Row["c_no"];
            Label DatabaseUsageLabel = e.Item.FindControl("DatabaseUsageLabel") as Label;

            if (DatabaseUsageLabel != null)
            {
                SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
                // Each displayed row runs its own SpaceUsed query.
                DatabaseUsageLabel.Text = GetDatabaseSpaceUsed(conn, cno);
            }
        }
    }

    protected string GetCampaignStatus(int status)
    {
        // The int is cast without a range check, so unnamed values reach the default case.
        Tmsp.RelaySvcStatus svcStatus = (Tmsp.RelaySvcStatus)status;

        switch (svcStatus)
        {
            case Tmsp.RelaySvcStatus.Stopped:
                return "중지";

            case Tmsp.RelaySvcStatus.Running:
                return "시작";

            default:
                // Any status other than Stopped or Running shows the error text.
                return "오류";
        }
    }

    protected string GetCampaignLink(string id, string name)
    {
        // The id is JavaScript-escaped and then its % is turned into %25, so the javascript: URL's
        // percent-decoding gives back the id. For example, "a%b" becomes "a%25b" and decodes to
        // "a%b".
        string scriptId = HttpUtility.JavaScriptStringEncode(id).Replace("%", "%25");
        return string.Format("<a href=\"javascript:MoveToCampaign('{0}')\">{1}</a>",
            HttpUtility.HtmlAttributeEncode(scriptId), HttpUtility.HtmlEncode(name));
    }

    /// <summary>
    /// 데이타베이스 용량을 조회한다.
    /// </summary>
    private string GetDatabaseSpaceUsed(SqlConnection conn, int cno)
    {
        DataSet ds = Tmsp.SpaceUsed(conn, cno);
        // Each of the first three tables must hold at least one row.
        DataRow sendQueueRow = ds.Tables[0].Rows[0];
        DataRow sendLogRow = ds.Tables[1].Rows[0];
        DataRow msgQueueRow = ds.Tables[2].Rows[0];

        return WebUtils.GetFormattedSize(ConvertSpaceUsed(sendQueueRow["reserved"] as string) +
            ConvertSpaceUsed(sendLogRow["reserved"] as string) + ConvertSpaceUsed(msgQueueRow["reserved"] as string));
    }

    private long ConvertSpaceUsed(string used)
    {
        // This keeps the text before "KB", so "1024 KB" parses to 1024. Text without "KB" makes
        // IndexOf return -1, and Substring then throws.
        return long.Parse(used.Substring(0, used.IndexOf("KB")));
    }
}
