/*
 * An ASP.NET page for one relay campaign. It shows the campaign's details, storage use, send-queue
 * and log-queue counts and event log, and lets the operator toggle the send status or empty the
 * send queue or log. The campaign Guid comes from the "campaign" request parameter on every
 * request and is stored in _campaign. Each handler opens its own connection from
 * GlobalConfig.ConnString and looks up the campaign row to get the integer c_no that the queue,
 * log and space queries take. On first load LoadCampaign and LoadSendOption fill the labels, and
 * InitializeUI turns on two timers only while the status is Running; their ticks refresh the two
 * queue counts.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using TABS.Mailer;
using TABS.Mailer.StgBase;
using Telerik.Web.UI;

public class Campaign_Relay_SendProperties : System.Web.UI.Page
{
    protected System.Web.UI.ScriptManager MainScriptManager;
    protected Control_TitleControl CampaignTitle;
    protected Control_HelpLinkButtonControl HelpLinkButtonControl1;
    protected Label CampaignNoLabel;
    protected Label CampaignNameLabel;
    protected Label CampaignDescLabel;
    protected Label CampaignIDLabel;
    protected Label CreateTimeLabel;
    protected Label StatusLabel;
    protected Button ChangeStatusButton;
    protected Control_TitleControl DatabaseTitle;
    protected Label DatabaseUsageLabel;
    protected Label SendQueueUsageLabel;
    protected Label LogUsageLabel;
    protected Button DeleteLogButton;
    protected System.Web.UI.Timer SendQTimer;
    protected Label SendQueueSizeLabel;
    protected System.Web.UI.UpdatePanel SendUpdatePanel;
    protected System.Web.UI.Timer SendQTimer2;
    protected Label LogQueueSizeLabel;
    protected System.Web.UI.UpdatePanel SendUpdatePanel2;
    protected Button DeleteSendQueueButton;
    protected Button RefreshButton;
    protected Control_TitleControl EvtLogTitle;
    protected RadGrid EventLogGrid;
    protected RadAjaxManager RadAjaxManager;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Set at the start of every Page_Load and not kept in view state, so it is valid only for the
    /// handlers of the current request.
    /// </summary>
    protected Guid _campaign;

    protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before the IsPostBack check because button clicks, timer ticks and the grid's data
        // request run after Page_Load and all depend on it.
        this._campaign = WebParam.GetGuidParamValue("campaign");

        if (!this.IsPostBack)
        {
            this.LoadCampaign();
            this.LoadSendOption();
        }

        // Added on every request, since handlers attached in code do not survive a postback;
        // SleepEventHandler then runs alongside any other Click handler these buttons have.
        this.DeleteSendQueueButton.Click += new EventHandler(this.SleepEventHandler);
        this.DeleteLogButton.Click += new EventHandler(this.SleepEventHandler);
    }

    protected void SendQTimer_Tick(object sender, EventArgs e)
    {
        // Looks up the campaign row on each tick only to turn the Guid into c_no; if no row is
        // found, the label keeps its previous value.
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {

            // 캠페인 번호를 가져온다.
            DataSet dsCampaign = Tmsp.CampaignSelectById(conn, this._campaign);
            if (dsCampaign.Tables[0].Rows.Count > 0)
            {
                // 캠페인 번호를 취득한다.
                DataRow drCampaign = dsCampaign.Tables[0].Rows[0];
                int cno = (int)drCampaign["c_no"];

                // 발송큐 사용량을 구한다.
                this.SendQueueSizeLabel.Text = this.GetMsgQueueLength(conn, cno).ToString();
            }
        }
    }

    /// <summary>
    /// Same steps as SendQTimer_Tick, but refreshes the log-queue count shown in the second update
    /// panel.
    /// </summary>
    protected void SendQTimer2_Tick(object sender, EventArgs e)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            conn.Open();

            // 캠페인 번호를 가져온다.
            DataSet dsCampaign = Tmsp.CampaignSelectById(conn, this._campaign);
            if (dsCampaign.Tables[0].Rows.Count > 0)
            {
                // 캠페인 번호를 취득한다.
                DataRow drCampaign = dsCampaign.Tables[0].Rows[0];
                int cno = (int)drCampaign["c_no"];

                // 로그큐 사용량을 구한다.
                this.LogQueueSizeLabel.Text = this.GetLogQueueLength(conn, cno).ToString();
            }

        }
    }

    /// <summary>
    /// A status of -1 means no send-option row, and then nothing changes. Running becomes Stopped
    /// and Stopped becomes Running; any other value is written back unchanged before the screen is
    /// redrawn.
    /// </summary>
    protected void ChangeStatusButton_Click(object sender, EventArgs e)
    {
        int intStatus = this.GetSendOptionStatus(this._campaign);
        if (intStatus != -1)
        {
            // 현재 상태로 부터 변경될 상태를 구한다.
            Tmsp.RelaySvcStatus status = (Tmsp.RelaySvcStatus)intStatus;
            switch (status)
            {
                case Tmsp.RelaySvcStatus.Running: status = Tmsp.RelaySvcStatus.Stopped; break;
                case Tmsp.RelaySvcStatus.Stopped: status = Tmsp.RelaySvcStatus.Running; break;
            }

            Tmsp.RelaySvcStatus rs = this.UpdateSendOptionStatus(status);

            // UpdateSendOptionStatus returns the status it was given, so rs equals status. The
            // test is true whenever rs shares any bit with Stopped, and in that case the service
            // is also told to stop sending this campaign.
            if ((rs & Tmsp.RelaySvcStatus.Stopped) > 0)
            {
                ServiceCommand sc = new ServiceCommand();
                sc.StopCampaignSending(this._campaign);
            }

            // 화면을 갱신한다.
            this.InitializeUI(status);
        }
    }

    protected void DeleteSendQueueButton_Click(object sender, EventArgs e)
    {
        // The finally block closes the connection even if the delete throws; GetCampaignNo reuses
        // the same open connection.
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        try
        {
            conn.Open();
            Tmsp.SendQueueDeleteAll(conn, this.GetCampaignNo(conn, this._campaign));
        }
        finally
        {
            conn.Close();
        }
    }

    protected void DeleteLogButton_Click(object sender, EventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        try
        {
            conn.Open();
            // Same pattern as DeleteSendQueueButton_Click, but it removes every send-log row for
            // the campaign's c_no.
            Tmsp.SendLogDeleteAll(conn, this.GetCampaignNo(conn, this._campaign));
        }
        finally
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Reloads the campaign details and status even on postback, and Rebind makes the grid raise
    /// NeedDataSource again.
    /// </summary>
    protected void RefreshButton_Click(object sender, EventArgs e)
    {
        this.LoadCampaign();
        this.LoadSendOption();
        this.EventLogGrid.Rebind();
    }

    protected void SleepEventHandler(object sender, EventArgs e)
    {
        // Blocks the request thread for one second each time a delete button is clicked.
        System.Threading.Thread.Sleep(1000);
    }

    /// <summary>
    /// Raised by the grid whenever it needs data, for example on the first bind or after Rebind;
    /// the grid gets the whole DataSet from the event-log query for this campaign.
    /// </summary>
    protected void EventLogGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        DataSet ds = Tmsp.EventLogSelectById(conn, this._campaign);

        this.EventLogGrid.DataSource = ds;       
    }

    /// <summary>
    /// 캠페인 정보를 화면에 로드한다.
    /// </summary>
    private void LoadCampaign()
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            conn.Open();
            DataSet ds = Tmsp.CampaignSelectById(conn, this._campaign);
            // Rows[0] is read without a count check, so a Guid with no campaign row throws here.
            DataRow dr = ds.Tables[0].Rows[0];

            this.CampaignNameLabel.Text = dr["c_name"] as string;
            this.CampaignDescLabel.Text = dr["c_name_desc"] as string;
            // The "B" format wraps the hyphenated Guid in braces, and ToUpper turns its hex
            // letters into capitals.
            this.CampaignIDLabel.Text = ((Guid)dr["c_id"]).ToString("B").ToUpper();
            // {0:F} uses the full date/time pattern of the current culture.
            this.CreateTimeLabel.Text = string.Format("{0:F}", dr["c_createtime"]);

            int cno = (int)dr["c_no"];
            this.CampaignNoLabel.Text = cno.ToString();

            long spaceDatabase, spaceLog, spaceMsgQueue;
            this.SetSpaceUsed(conn, cno, out spaceDatabase, out spaceLog, out spaceMsgQueue);

            int lengthMsgQ = this.GetMsgQueueLength(conn, cno);
            int lengthLog = this.GetLogQueueLength(conn, cno);

            this.DatabaseUsageLabel.Text = WebUtils.GetFormattedSize(spaceDatabase);
            this.LogUsageLabel.Text = WebUtils.GetFormattedSize(spaceLog);
            this.SendQueueUsageLabel.Text = WebUtils.GetFormattedSize(spaceMsgQueue);

            this.SendQueueSizeLabel.Text = lengthMsgQ.ToString();
            this.LogQueueSizeLabel.Text = lengthLog.ToString();

        }
    }

    /// <summary>
    /// Tmsp.SpaceUsed returns three tables, and the text column "reserved" is read from the first
    /// row of each. database is the sum of all three, log is the sum of the first two, and msgQueue
    /// is the third alone. For example, "120 KB", "40 KB" and "8 KB" give database 168, log 160 and
    /// msgQueue 8, all in KB.
    /// </summary>
    private void SetSpaceUsed(SqlConnection conn, int cno, out long database, out long log, out long msgQueue)
    {
        DataSet ds = Tmsp.SpaceUsed(conn, cno);
        DataRow drSendQ = ds.Tables[0].Rows[0];
        DataRow drSendL = ds.Tables[1].Rows[0];
        DataRow drMsgQ = ds.Tables[2].Rows[0];

        database =
            this.ConvertSpaceUsed(drSendQ["reserved"] as string) +
            this.ConvertSpaceUsed(drSendL["reserved"] as string) +
            this.ConvertSpaceUsed(drMsgQ["reserved"] as string);

        log =
            this.ConvertSpaceUsed(drSendQ["reserved"] as string) +
            this.ConvertSpaceUsed(drSendL["reserved"] as string);

        msgQueue = this.ConvertSpaceUsed(drMsgQ["reserved"] as string);

    }

    private long ConvertSpaceUsed(string used)
    {
        // For "1024 KB", IndexOf gives 5 and Substring gives "1024 ", which long.Parse accepts
        // because its default style allows trailing spaces; the result is 1024. A string without
        // "KB" makes Substring throw, and a null string throws as well.
        return long.Parse(used.Substring(0, used.IndexOf("KB")));
    }

    private void LoadSendOption()
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            DataSet ds = Tmsp.SendOptionSelectById(conn, this._campaign);
            DataRow dr = ds.Tables[0].Rows[0];

            // The so_status column is cast directly to the enum and drives the labels and timers.
            this.InitializeUI((Tmsp.RelaySvcStatus)dr["so_status"]);
        }
    }

    /// <summary>
    /// 현재의 발송옵션의 상태를 구한다.
    /// </summary>
    /// <param name="campaign">발송옵션의 아이디</param>
    /// <returns>발송옵션의 상태</returns>
    private int GetSendOptionStatus(Guid campaign)
    {
        // Returns the raw so_status value, or -1 when the campaign has no send-option row.
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            DataSet ds = Tmsp.SendOptionSelectById(conn, campaign);
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                return (int)dr["so_status"];
            }
        }

        return -1;
    }

    private Tmsp.RelaySvcStatus UpdateSendOptionStatus(Tmsp.RelaySvcStatus status)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        try
        {
            conn.Open();
            // The status written here is also the value returned to the caller.
            Tmsp.SendOptionUpdateStatus(conn, null, this._campaign, (int)status);
        }
        finally
        {
            conn.Close();

        }

        return status;
    }

    /// <summary>
    /// Returns sq_size from the first row, or 0 when the query returns no rows.
    /// </summary>
    private int GetMsgQueueLength(SqlConnection conn, int cno)
    {
        DataSet ds = Tmsp.SendQueueLength(conn, cno);
        if (ds.Tables[0].Rows.Count > 0)
        {
            DataRow dr = ds.Tables[0].Rows[0];
            return (int)dr["sq_size"];
        }

        return 0;
    }

    private int GetLogQueueLength(SqlConnection conn, int cno)
    {
        // The count comes back as an output SqlInt32, and a database NULL is reported as 0.
        System.Data.SqlTypes.SqlInt32 count;
        Tmsp.SendLogGetTotalCount(conn, null, cno, out count);

        if (!count.IsNull)
            return count.Value;

        return 0;
    }

    /// <summary>
    /// No row check is made, so an unknown campaign Guid throws here instead of returning a value.
    /// </summary>
    private int GetCampaignNo(SqlConnection conn, Guid campaign)
    {
        DataSet ds = Tmsp.CampaignSelectById(conn, campaign);
        DataRow dr = ds.Tables[0].Rows[0];

        return (int)dr["c_no"];
    }

    private void InitializeUI(Tmsp.RelaySvcStatus status)
    {
        // Only Running and Stopped are handled; any other status leaves the labels, button and
        // timers as they are. The timers run only while sending, so the queue counts refresh only
        // then.
        switch (status)
        {
            case Tmsp.RelaySvcStatus.Running:
                this.StatusLabel.Text = "발송 시작";
                this.ChangeStatusButton.Text = "발송 중단";
                this.SendQTimer.Enabled = true;
                this.SendQTimer2.Enabled = true;
                break;
            case Tmsp.RelaySvcStatus.Stopped:
                this.StatusLabel.Text = "발송 중단";
                this.ChangeStatusButton.Text = "발송 시작";
                this.SendQTimer.Enabled = false;
                this.SendQTimer2.Enabled = false;
                break;
        }
    }

    /// <summary>
    /// Maps an event-type code to the Korean word for information, warning or error; any other code
    /// gives an empty string.
    /// </summary>
    protected string GetEventType(int type)
    {
        string text = "";
        Tmsp.EventLogType loggingType = (Tmsp.EventLogType)type;
        switch (loggingType)
        {
            case Tmsp.EventLogType.Information:
                text = "정보";
                break;
            case Tmsp.EventLogType.Warning:
                text = "경고";
                break;
            case Tmsp.EventLogType.Error:
                text = "오류";
                break;
        }
        return text;
    }


}
