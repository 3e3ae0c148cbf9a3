using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI; 

using TABS.Mailer.StgBase;

public partial class Campaign_Send_CampaignList : System.Web.UI.Page
{
    #region ---------- Properties
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return this.Context.Profile as System.Web.Profile.DefaultProfile;
        }
    }


    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance as ASP.global_asax;
        }
    }
    #endregion


    #region ---------- Event Handler
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

        }
    }


    /// <summary>
    /// Fetches campaigns of type 1 and type 3 separately over one connection object and merges them
    /// into a single DataSet that becomes the grid's data source.
    /// </summary>
    protected void SendCampaign_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        DataSet dsRT1 = Tmsp.CampaignSelectByType2(conn, 1);
        DataSet dsRT3 = Tmsp.CampaignSelectByType2(conn, 3);

        // Marks the type 1 rows as unchanged before the type 3 rows are merged into the same
        // tables.
        dsRT1.AcceptChanges();
        dsRT1.Merge(dsRT3);

        SendCampaign.DataSource = dsRT1;
    }


    /// <summary>
    /// Runs for each bound grid item, but only normal and alternating data rows get a usage figure;
    /// each such row creates its own connection and runs its own space query.
    /// </summary>
    protected void SendCampaign_ItemDataBound(object sender, GridItemEventArgs e)
    {
        GridItem item = e.Item;
        
        if ((item.ItemType == GridItemType.AlternatingItem) || (item.ItemType == GridItemType.Item))
        {
            DataRowView drv = item.DataItem as DataRowView;
            // The cast throws if c_no is null or not stored as an int.
            int cno = (int)drv.Row["c_no"];

            Label lblDatabaseUsage = e.Item.FindControl("DatabaseUsageLabel") as Label;
            
            if (lblDatabaseUsage != null)
            {
                SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
                lblDatabaseUsage.Text = GetDatabaseSpaceUsed(conn, cno);
            }
        }

    }

    #endregion


    #region ---------- Internal Function

    /// <summary>
    /// The id is JavaScript-string-encoded, then percent-encoded because it sits inside a
    /// javascript: URL, then attribute-encoded for the href; a null id becomes an empty argument,
    /// and the name is HTML-encoded as link text.
    /// </summary>
    protected string GetCampaignLink(string id, string name)
    {
        string scriptId = Uri.EscapeDataString(HttpUtility.JavaScriptStringEncode(id ?? string.Empty));
        return string.Format("<a href=\"javascript:MoveToCampaign('{0}')\">{1}</a>",
            HttpUtility.HtmlAttributeEncode(scriptId), HttpUtility.HtmlEncode(name));
    }

    /// <summary>
    /// Any value outside Waiting, Sending, Stop and Complete, including undefined casts, shows as the
    /// error label.
    /// </summary>
    protected string GetCampaignStatus(int status)
    {        
        // The cast does not check that the value is defined in the enum, so the final branch
        // catches it.
        Tmsp.SendSvcStatus sendSvrStatus = (Tmsp.SendSvcStatus)status;

        if (sendSvrStatus == Tmsp.SendSvcStatus.Waiting)
        {
            return "대기";
        }
        else if (sendSvrStatus == Tmsp.SendSvcStatus.Sending)
        {
            return "시작";
        }
        else if (sendSvrStatus == Tmsp.SendSvcStatus.Stop)
        {
            return "중지";
        }
        else if (sendSvrStatus == Tmsp.SendSvcStatus.Complete)
        {
            return "완료";
        }
        else
        {
            return "오류";
        }
    }

    /// <summary>
    /// Expects three result tables, each with at least one row whose reserved value is text ending
    /// in KB; for example 1024 KB, 512 KB and 8 KB sum to 1544 before formatting.
    /// </summary>
    private string GetDatabaseSpaceUsed(SqlConnection conn, int cno)
    {
        DataSet ds = Tmsp.SpaceUsed(conn, cno);
        DataRow sendQueueRow = ds.Tables[0].Rows[0];
        DataRow sendLogRow = ds.Tables[1].Rows[0];
        DataRow msgQueueRow = ds.Tables[2].Rows[0];
        long totalUsed = ConvertSpaceUsed(sendQueueRow["reserved"] as string) + 
                            ConvertSpaceUsed(sendLogRow["reserved"] as string) + 
                                ConvertSpaceUsed(msgQueueRow["reserved"] as string);

        return WebUtils.GetFormattedSize(totalUsed);
    }

    private long ConvertSpaceUsed(string used)
    {
        // Parses the text before "KB", so "1024 KB" yields 1024 because trailing spaces are
        // allowed; text without "KB" makes Substring throw.
        return long.Parse(used.Substring(0, used.IndexOf("KB")));
    }
    #endregion
}
