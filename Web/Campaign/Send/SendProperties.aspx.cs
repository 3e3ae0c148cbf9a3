/*
 * Shows one campaign's sending details and lets the user start or stop sending. Page_Load reads
 * the campaign id from the request on every hit, and on first load it fills the campaign, storage
 * and queue labels and the status controls. Two timers poll the send-queue and log-queue counts
 * while sending, and the second also rebinds the event-log grid. The status button flips between
 * Sending and Stop, saves the new status, and asks the service to stop when it is told to stop.
 * InitializeUI turns a status into label text, button and timer state, and it is used both on load
 * and after each toggle.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using TABS;
using TABS.Mailer.StgBase;
using TABS.Mailer;

public partial class Campaign_Send_SendProperties : System.Web.UI.Page
{
    /// <summary>
    /// Filled from the request on every load, because instance fields do not carry over between
    /// postbacks; every handler below relies on Page_Load having set it first.
    /// </summary>
    protected Guid _campaign;

    /// <summary>
    /// Application의 Profile 계체를 구해온다.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile) Context.Profile; }
    }

    /// <summary>
    /// Application의 인스턴스를 구해온다.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax) Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
	{
        // Page_Load runs before postback event handlers, so timer and button handlers always see
        // the current campaign id.
        _campaign = WebParam.GetGuidParamValue("campaign");

        // Only the first request loads everything; postbacks refresh just what their handler
        // touches.
        if (!IsPostBack)  {
            LoadCampaign();
            LoadSendOption();
        }
	}

    protected void SendQTimer_Tick(object sender, EventArgs e)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString)) {
            DataSet data = Tmsp.CampaignSelectById(conn, _campaign);

            // If the campaign row is missing, the label keeps its previous value.
            if (data.Tables[0].Rows.Count > 0) {
                DataRow row = data.Tables[0].Rows[0];
                int cno = (int) row["c_no"];

                SendQueueSizeLabel.Text = GetMsgQueueLength(conn, cno).ToString() ;
            }
        }
    }

    protected void SendQTimer2_Tick(object sender, EventArgs e)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString)) {
            conn.Open();

            DataSet data = Tmsp.CampaignSelectById(conn, _campaign);

            if (data.Tables[0].Rows.Count > 0) {
                DataRow row = data.Tables[0].Rows[0];
                int cno = (int) row["c_no"];

                // Rebinding the grid raises EventLogGrid_NeedDataSource, which reloads the event
                // log for this campaign.
                LogQueueSizeLabel.Text = GetLogQueueLength(conn, cno).ToString();

                EventLogGrid.Rebind();
            }
        }
    }

    protected void ChangeStatusButton_Click(object sender, EventArgs e)
    {
        int status = GetSendOptionStatus(_campaign);

        // -1 comes from GetSendOptionStatus when no send-option row exists; nothing is changed
        // then.
        if (status != -1) {
            Tmsp.SendSvcStatus svcStat = (Tmsp.SendSvcStatus) status;

            // Only Sending and Stop are swapped; Waiting or Complete fall through unchanged and
            // are written back as they were.
            if (svcStat == Tmsp.SendSvcStatus.Sending) {
                svcStat = Tmsp.SendSvcStatus.Stop;
            }
            else if (svcStat == Tmsp.SendSvcStatus.Stop) {
                svcStat = Tmsp.SendSvcStatus.Sending;
            }

            Tmsp.SendSvcStatus updated = UpdateSendOptionStatus(svcStat);

            // This is a bit test, so the stop command is sent whenever the saved status shares any
            // bit with Stop.
            if ((updated & Tmsp.SendSvcStatus.Stop) > 0) {
                ServiceCommand svcComm = new ServiceCommand();
                svcComm.StopCampaignSending(_campaign);
            }

            // Redrawing with the saved status turns the polling timers on for Sending and off for
            // Stop.
            InitializeUI(updated);
        }
    }

    protected void RefreshButton_Click(object sender, EventArgs e)
    {
        LoadCampaign();
        LoadSendOption();
        EventLogGrid.Rebind();
    }

    /// <summary>
    /// The grid asks for data on its first bind and on each Rebind from the refresh button or the
    /// second timer.
    /// </summary>
    protected void EventLogGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        DataSet data = Tmsp.EventLogSelectById(conn, _campaign);

        EventLogGrid.DataSource = data;
    }

    #region Supporting Functions

    void LoadCampaign()
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString)) {
            conn.Open();

            DataSet data = Tmsp.CampaignSelectById(conn, _campaign);

            // The campaign row must exist here; an empty result makes Rows[0] throw.
            DataRow row = data.Tables[0].Rows[0];

            CampaignNameLabel.Text = row["c_name"] as string;
            CampaignDescLabel.Text = row["c_name_desc"] as string;
            // "B" gives the braced form and ToUpper capitalises the hex, e.g.
            // {3F2504E0-4F89-11D3-9A0C-0305E82C3301}.
            CampaignIDLabel.Text = ((Guid) row["c_id"]).ToString("B").ToUpper();
            // F is the full date and long time pattern of the current culture.
            CreateTimeLabel.Text = string.Format("{0:F}", row["c_createtime"]);

            Tmsp.CampaignType type = (Tmsp.CampaignType) row["c_type"];
            int cno = (int) row["c_no"];

            CampaignNoLabel.Text = cno.ToString();

            long database, log, msgQueue;
            // All three figures come back in kilobytes, as parsed by ConvertSpaceUsed.
            SetSpaceUsed(conn, cno, out database, out log, out msgQueue);

            int msgQueueSize = GetMsgQueueLength(conn, cno);
            int logQueueSize = GetLogQueueLength(conn, cno);

            DatabaseUsageLabel.Text = WebUtils.GetFormattedSize(database);
            LogUsageLabel.Text = WebUtils.GetFormattedSize(log);
            SendQueueUsageLabel.Text = WebUtils.GetFormattedSize(msgQueue);

            SendQueueSizeLabel.Text = msgQueueSize.ToString() ;
            LogQueueSizeLabel.Text = logQueueSize.ToString();

            /*
             * 일부 페이지내용에 다른 Help 연결
             */
            if( type == Tmsp.CampaignType.SecureMail ) {
                // Secure-mail campaigns point the help link at a different topic; other types keep
                // the link's default.
                HelpLinkButtonControl1.HelpIndex = "server/cp_secure_summary";
            }
        }
    }

    void SetSpaceUsed(SqlConnection conn, int cno, out long database, out long log, out long msgQueue)
    {
        // Tables 0, 1 and 2 must each hold at least one row, read as send queue, send log and
        // message queue in that order.
        DataSet data = Tmsp.SpaceUsed(conn, cno);

        DataRow sendQueueRow = data.Tables[0].Rows[0];
        DataRow sendLogRow = data.Tables[1].Rows[0];
        DataRow msgQueueRow = data.Tables[2].Rows[0];

        // The database total is the sum of the send-queue, send-log and message-queue reservations,
        // so it always includes the log and send-queue figures shown beside it.
        database = ConvertSpaceUsed(sendQueueRow["reserved"] as string) +
            ConvertSpaceUsed(sendLogRow["reserved"] as string) +
            ConvertSpaceUsed(msgQueueRow["reserved"] as string);

        // The log figure counts the send-queue table's reservation as well as the send log's.
        log = ConvertSpaceUsed(sendQueueRow["reserved"] as string) + ConvertSpaceUsed(sendLogRow["reserved"] as string);

        msgQueue = ConvertSpaceUsed(msgQueueRow["reserved"] as string);
    }

    /// <summary>
    /// Takes the digits before "KB", e.g. "1234 KB" gives Substring "1234 ", which long.Parse
    /// accepts because trailing white space is allowed, giving 1234. A value without "KB" makes
    /// Substring throw, and a null value throws as well.
    /// </summary>
    long ConvertSpaceUsed(string used)
    {
        return long.Parse( used.Substring(0, used.IndexOf("KB")) ) ;
    }

    void LoadSendOption()
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString)) {
            DataSet sOption = Tmsp.SendOptionSelectById( conn, _campaign);

            // A send-option row must exist for the campaign, or Rows[0] throws.
            DataRow row = sOption.Tables[0].Rows[0];
            Tmsp.SendSvcStatus status = (Tmsp.SendSvcStatus) row["so_status"];

            InitializeUI(status);
        }
    }
	
	/// <summary>
	/// Returns the raw so_status value, or -1 when the campaign has no send-option row.
	/// </summary>
	int GetSendOptionStatus(Guid campaign)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString)) {
            DataSet sOption = Tmsp.SendOptionSelectById( conn, campaign);

            if (sOption.Tables[0].Rows.Count > 0) {
                DataRow row = sOption.Tables[0].Rows[0];
                return (int) row["so_status"];
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the status it was given rather than reading it back from the database.
    /// </summary>
    Tmsp.SendSvcStatus UpdateSendOptionStatus(Tmsp.SendSvcStatus status)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString)) {
            conn.Open();
            Tmsp.SendOptionUpdateStatus(conn, null, _campaign, (int) status);
        }

        return status;
    }

    /// <summary>
    /// A missing row counts as an empty queue, 0.
    /// </summary>
    int GetMsgQueueLength(SqlConnection conn, int cno)
    {
        DataSet data =  Tmsp.SendQueueLength(conn, cno);

        if (data.Tables[0].Rows.Count > 0) {
            DataRow row = data.Tables[0].Rows[0];
            return (int) row["sq_size"];
        }

        return 0;
    }

    /// <summary>
    /// A null total from the stored procedure is reported as 0.
    /// </summary>
    int GetLogQueueLength(SqlConnection conn, int cno)
    {
        SqlInt32 total = default(SqlInt32);
        Tmsp.SendLogGetTotalCount(conn, null, cno, out total);

        if (!total.IsNull)
            return (int) total;

        return 0;
    }

    /// <summary>
    /// Looks up the campaign number the same way the handlers above do, and needs the row to exist.
    /// </summary>
    int GetCampaignNo(SqlConnection conn, Guid campaign)
    {
        DataSet data = Tmsp.CampaignSelectById(conn, campaign);
        DataRow row = data.Tables[0].Rows[0];

        return (int) row["c_no"];
    }

    /// <summary>
    /// Only the controls named in a case are changed, so Waiting leaves the timers as they were. A
    /// status outside these four cases leaves the whole UI untouched.
    /// </summary>
    void InitializeUI(Tmsp.SendSvcStatus status)
    {
        switch (status) {
        case Tmsp.SendSvcStatus.Waiting:
            StatusLabel.Text = "발송 대기";
            ChangeStatusButton.Visible = false;
            NoticePanel.Visible = true;
            // Concatenating the Guid uses its default hyphenated form as the query value.
            MoveToTargetingLink.PostBackUrl ="Targeting.aspx?campaign=" + _campaign;
            break;

        case Tmsp.SendSvcStatus.Sending:
            StatusLabel.Text = "발송 시작";
            ChangeStatusButton.Text = "발송 중단";
            SendQTimer.Enabled = true;
            SendQTimer2.Enabled = true;
            break;

        case Tmsp.SendSvcStatus.Stop:
            StatusLabel.Text = "발송 중단";
            ChangeStatusButton.Text = "발송 시작";
            SendQTimer.Enabled = false;
            SendQTimer2.Enabled = false;
            break;

        case Tmsp.SendSvcStatus.Complete:
            StatusLabel.Text = "발송 완료";
            ChangeStatusButton.Text = "발송 완료";
            ChangeStatusButton.Visible = false;
            SendQTimer.Enabled = false;
            SendQTimer2.Enabled = false;
            break;
        }
    }

    /// <summary>
    /// Turns an event-log type number into label text; any other value gives an empty string.
    /// </summary>
    protected string GetEventType(int type)
    {
        string ret = "";

        switch ((Tmsp.EventLogType) type) {
        case TABS.Mailer.StgBase.Tmsp.EventLogType.Information:
            ret = "정보";
            break;

        case TABS.Mailer.StgBase.Tmsp.EventLogType.Warning:
            ret = "경고";
            break;

        case TABS.Mailer.StgBase.Tmsp.EventLogType.Error:
            ret = "오류";
            break;
        }

        return ret;
    }

    #endregion
}
