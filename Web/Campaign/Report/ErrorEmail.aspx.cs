/*
 * Shows the failed-delivery log for one campaign, identified by the "campaign" query value. On
 * first load it reads the campaign row, keeps its number and type in ViewState, sets default dates
 * and builds the export link. Postbacks restore number and type from ViewState before anything
 * reads them. The grid fetches rows through its NeedDataSource event, filtered by date only for
 * relay campaigns with the no-range box cleared. The delete link updates the subscription status
 * of each failed recipient, but only when the campaign target's catalog matches one of two
 * accepted names.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security.Principal;
 
using TABS.Mailer.StgBase;
using TABS.Mailer.TmspBase;

public partial class Campaign_Report_ErrorEmail : System.Web.UI.Page
{
    /// <summary>
    /// Read from the query string on every request; on first load it is replaced by the id stored
    /// in the campaign row.
    /// </summary>
    protected Guid _campaignId;
    /// <summary>
    /// Number and type come from the database on first load and from ViewState on postbacks,
    /// because the grid, export link and delete handler all read them.
    /// </summary>
    protected int  _campaignNo ;
    private Tmsp.CampaignType _campaignType;
    /// <summary>
    /// Set only in the ranged relay case and left null otherwise.
    /// </summary>
    protected string _begin;
    protected string _end;

    protected void Page_Load(object sender, EventArgs e)
    {
        _campaignId = WebParam.GetGuidParamValue("campaign");

        // LoadCampaign must run first, since InitializeUI and SetExportLink both branch on the
        // campaign type it sets.
        if (!IsPostBack)
        {
            LoadCampaign();
            InitializeUI();
            SetExportLink();
        }
        else
        {
            LoadCampaignFromViewState();
            SetExportLink();
        }
    }

    protected void LogGrid_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        DataSet ds;
      
        if (_campaignType == Tmsp.CampaignType.Relay && NoRangeCheckBox.Checked == false)
        {
            DateTime begin = BeginDatePicker.SelectedDate ?? DateTime.Today;
            DateTime end   =   EndDatePicker.SelectedDate ?? DateTime.Today;
            // The upper bound passed is the day after the chosen end date, so an end date of the
            // 10th queries up to the 11th.
            ds = Tmsp.SendLogSelectErrorAll(conn, _campaignNo, 1000, begin, end.AddDays(+1));
        }
        else
        {
            ds = Tmsp.SendLogSelectErrorAll(conn, _campaignNo, 1000, SqlDateTime.Null, SqlDateTime.Null);
        }

        LogGrid.DataSource = ds;
    }

    protected void ApplyButton_Click(object sender, EventArgs e)
    {
        // Rebind raises NeedDataSource again with the current picker values; Page_Load has already
        // rebuilt the export link for this postback.
        LogGrid.Rebind();
    }

    private void LoadCampaign()
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        DataSet ds = Tmsp.CampaignSelectById(conn, _campaignId);

        // Fields and ViewState are filled only when exactly one row matches; otherwise they keep
        // their defaults.
        if (ds.Tables[0].Rows.Count == 1)
        {
            DataRow dr = ds.Tables[0].Rows[0];

            _campaignId = (Guid)dr["c_id"];
            _campaignNo = (int)dr["c_no"];
            _campaignType = (Tmsp.CampaignType)dr["c_type"];
            CampaignLabel.Text = (string)dr["c_name"];

            ViewState["_campaignNo"] = _campaignNo ;
            ViewState["_campaignType"] = _campaignType;
        }
    }

    private void LoadCampaignFromViewState()
    {
        _campaignNo = (int)ViewState["_campaignNo"];
        _campaignType = (Tmsp.CampaignType)ViewState["_campaignType"];
    }

    private void InitializeUI()
    {
        // Initialize UI
        BeginDatePicker.SelectedDate = DateTime.Today.AddDays(-7);
        EndDatePicker.SelectedDate = DateTime.Today;

        // Send campaigns hide the filter and tick no-range, so both the grid and the export run
        // without dates.
        if (_campaignType == Tmsp.CampaignType.Send)
        {
            FilterPanel.Visible = false;
            ReportLink.NavigateUrl = "../Send/Reporting.aspx?campaign=" + _campaignId.ToString();

            NoRangeCheckBox.Checked = true;
        }
        else
        {
            ReportLink.NavigateUrl = "../Relay/Reporting.aspx?campaign=" + _campaignId.ToString();
            
            NoRangeCheckBox.Enabled = true;
            NoRangeCheckBox.Checked = false;
        }

    }

    /// <summary>
    /// Any value outside the four listed kinds, including numbers with no enum member, is shown as
    /// "OK".
    /// </summary>
    protected string GetErrorType(int errType)
    {
        switch ((Tmsp.SmtpsErrType)errType)
        {
            case Tmsp.SmtpsErrType.Dns: 
                return "DNS";
            case Tmsp.SmtpsErrType.Tcp: 
                return "TCP";
            case Tmsp.SmtpsErrType.Smtp:
                return "SMTP";
            case Tmsp.SmtpsErrType.System:
                return "SYSTEM";

            default:
                return "OK";
        }
    }

    private void SetExportLink()
    {
        string link;

        if (_campaignType == Tmsp.CampaignType.Relay && NoRangeCheckBox.Checked == false)
        {
            DateTime begin = BeginDatePicker.SelectedDate ?? DateTime.Today;
            DateTime end   =   EndDatePicker.SelectedDate ?? DateTime.Today;
            // Dates are written in the current culture's short date format.
            link = String.Format("ExportErrEmail.ashx?cno={0}&begin={1}&end={2}"
                , _campaignNo, begin.ToShortDateString(), end.ToShortDateString());
            _begin = begin.ToShortDateString();
            _end = end.ToShortDateString();
        }
        else
        {
            link = String.Format("ExportErrEmail.ashx?cno={0}", _campaignNo);
        }

        ExportLink.NavigateUrl = link;
    }

    protected void DelFailedMailLink_Click(object sender, EventArgs e)
    {
        if(IsTabsMailerAddrBook())
        {
            SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

            try
            {
                // Re-reads the error log without a date filter, so every logged failure is covered
                // whatever the grid shows.
                DataSet ds = Tmsp.SendLogSelectErrorAll(conn, _campaignNo, 0, SqlDateTime.Null, SqlDateTime.Null);
                // One open connection serves all updates, and the finally block closes it even if
                // an update throws.
                conn.Open();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    String email = dr["sl_to"].ToString();
                    // Every row's recipient gets the same status, so an address that failed
                    // several times is updated once per row.
                    SubscriptionStatus  newStatus = SubscriptionStatus.Undeliver1;
                   Tmsp.ContactSubscribeUpdate(conn, null, email, newStatus);
                }
            }
            finally
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// ターゲットの接続文字列をチェックし、TABSMailer4アドレス帳かどうかを判定する
    /// </summary>
    private bool IsTabsMailerAddrBook()
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        try
        {
            DataSet ds = Tmsp.CampaignTargetSelectById(conn, _campaignId);

            if (ds.Tables[0].Rows.Count == 1)
            {
                DataRow dr = ds.Tables[0].Rows[0];

                String  tgtConnStr = dr["ct_connstr"].ToString();

                // Each segment is split on '=' and the key is compared exactly, so it must be
                // case-matched with no surrounding spaces, as in "Initial Catalog=Name".
                string[] connParams = tgtConnStr.Split(';');
                foreach (string connParam in connParams)
                {
                    string[] kv = connParam.Split('=');
                    string key = kv[0];
                    string val = kv[1];
                    if( key == "Initial Catalog" )
                    {
                        if( val == "Peridot4" || val == "TabsMailer4" )
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        catch
        {
            return false;
        }

    }
}
