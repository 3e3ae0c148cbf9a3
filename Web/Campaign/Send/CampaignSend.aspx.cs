/*
 * Shows and saves the last step of a campaign wizard: the trace settings, the test address and
 * whether the mail goes out now or on a schedule. The campaign id is read from the "campaign"
 * query parameter on every request. The secure-mail flag is taken from the campaign row only on
 * first load and is then kept in view state across postbacks. The Prev, Save and Send buttons each
 * write the target settings and the send option in one transaction. Send also rewrites the links
 * in the stored HTML body to trace URLs and sets the send option status to WaitingSend.
 * SaveSendOption is the shared writer for the schedule flag and time.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.Data.SqlClient;
using TABS.Mailer.StgBase;

public partial class Campaign_Send_CampaignSend : System.Web.UI.Page
{
    #region -- private properties --
    /// <summary>
    /// Set at the start of every request, postbacks included, so the handlers and the tab URLs
    /// always see the current campaign.
    /// </summary>
    protected Guid _campaign;
    /// <summary>
    /// Page_Load must run before any handler reads this, because on postback it is only restored
    /// from view state.
    /// </summary>
    protected bool _isSecureMail;
    #endregion

    #region -- events --
    protected void Page_Load(object sender, EventArgs e)
    {
        _campaign = WebParam.GetGuidParamValue("campaign");

        if (!IsPostBack)
        {
            using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
            {
                //
                // campaign target
                //
                DataSet ds = Tmsp.CampaignTargetSelectById(conn, _campaign);
                // Rows[0] needs an existing target row; an empty result throws here.
                DataRow row = ds.Tables[0].Rows[0];
                // use url trace
                UseTraceCheckBox.Checked = (Int32)row["ct_trace"] != 0;
                // The as cast turns a DBNull column into null, which leaves the text box empty.
                TraceURLTextBox.Text = (row["ct_trace_url"] as String);
                TestToAddrTextBox.Text = (row["ct_test_toaddr"] as String);

                //
                // send option
                //
                Tmsp.SendOptionFlag flag;
                DateTime schedule;
                this.SetSendOptionSchedule(out flag, out schedule);
                // Bitwise test: when the Schedule bit is set, the scheduled radio is selected and
                // the stored time is shown; otherwise the immediate radio is selected.
                if ((flag & Tmsp.SendOptionFlag.Schedule) > 0)
                {
                    SendType2Radio.Checked = true;
                    ScheduleDateTimePicker.SelectedDate = schedule;
                }
                else
                {
                    SendType1Radio.Checked = true;
                }

                ds = Tmsp.CampaignSelectById(conn, _campaign);
                row = ds.Tables[0].Rows[0];

                Tmsp.CampaignType c_type = (Tmsp.CampaignType)row["c_type"];
                if (c_type == Tmsp.CampaignType.SecureMail)
                {
                    _isSecureMail = true;
                }
                // This is the only place the value is stored, and the postback branch casts it
                // with no null check.
                ViewState["_isSecureMail"] = _isSecureMail;
            }
        }
        else
        {
            _isSecureMail = (Boolean)ViewState["_isSecureMail"];
        }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        // A Guid concatenated into a string takes its default hyphenated form.
        string queryParameter = "?campaign=" + _campaign;
        TargetingTabStrip.Tabs[0].NavigateUrl = @"DataSource.aspx" + queryParameter;
        TargetingTabStrip.Tabs[1].NavigateUrl = @"MailMessage.aspx" + queryParameter;
        TargetingTabStrip.Tabs[2].NavigateUrl = @"MailMessage2.aspx" + queryParameter;
        TargetingTabStrip.Tabs[3].NavigateUrl = @"MailMessageLink.aspx" + queryParameter;
        // secure mail
        TargetingTabStrip.Tabs[4].NavigateUrl = @"SecureMail.aspx" + queryParameter;
        TargetingTabStrip.Tabs[5].NavigateUrl = @"CampaignSend.aspx" + queryParameter;

        // Secure mail shows tab 4. Other campaigns run PrevButtonClientClick in the browser first,
        // and its return value can cancel the postback.
        if (this._isSecureMail)
        {
            TargetingTabStrip.Tabs[4].Visible = true;
        }
        else
        {
            PrevButton.OnClientClick = "return PrevButtonClientClick()";
        }
    }

    protected void PrevButton_Click(object sender, EventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        SqlTransaction tran = null;

        try
        {
            conn.Open();
            // The target update and the send option commit or roll back together. If Open fails,
            // no transaction exists yet, so the exception is rethrown without a rollback.
            tran = conn.BeginTransaction();

            // campaign target
            Tmsp.CampaignTargetSendUpdate(conn, tran, _campaign,
                (UseTraceCheckBox.Checked ? 1 : 0),
                TraceURLTextBox.Text,
                TestToAddrTextBox.Text);

            // send option
            SaveSendOption(conn, tran);

            tran.Commit();
        }
        catch
        {
            if (tran != null) tran.Rollback();
            throw;
        }
        finally
        {
            conn.Close();
        }

        // back to prev page
        if (this._isSecureMail)
        {
            // The redirect runs after finally, so the commit is done and the connection closed
            // before leaving. Secure mail goes back to its own tab; other campaigns go back to the
            // link page.
            Response.Redirect(@"SecureMail.aspx?campaign=" + _campaign.ToString());
        }
        else
        {
            Response.Redirect(@"MailMessageLink.aspx?campaign=" + _campaign.ToString());
        }
    }

    protected void SaveButton_Click(object sender, EventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        SqlTransaction tran = null;

        try
        {
            conn.Open();
            tran = conn.BeginTransaction();

            // campaign target
            Tmsp.CampaignTargetSendUpdate(conn, tran, _campaign,
                (UseTraceCheckBox.Checked ? 1 : 0),
                TraceURLTextBox.Text,
                TestToAddrTextBox.Text);

            // send option
            SaveSendOption(conn, tran);

            // Same writes as Prev, but the user stays on this page.
            tran.Commit();
        }
        catch
        {
            if (tran != null) tran.Rollback();
            throw;
        }
        finally
        {
            conn.Close();
        }
    }

    protected void SendButton_Click(object sender, EventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        SqlTransaction tran = null;

        try
        {
            // find final html
            DataSet ds = Tmsp.CampaignTargetSelectById(conn, _campaign);
            DataRow row = ds.Tables[0].Rows[0];
            // A DBNull body reads as null here.
            string finalHtmlBody = (row["ct_htmlbody"] as String);

            // replace link to trace url
            ds = Tmsp.CampaignLinkSelectByCid(conn, _campaign);
            // Example: …/Campaign/Send/CampaignSend.aspx?campaign=G with cl_id 5 becomes
            // …/Trace/LinkClick.aspx?campaign=G&msgid=#msgid#&link=5. The & works because the
            // request URL already carries a query, and #msgid# is left as literal text.
            foreach (DataRow linkRow in ds.Tables[0].Rows)
            {
                String destUrl = linkRow["cl_destUrl"] as String;
                String traceUrl = Request.Url.ToString();
                traceUrl = traceUrl.Replace(@"/Campaign/Send/CampaignSend.aspx", @"/Trace/LinkClick.aspx");
                traceUrl = String.Format("{0}&msgid=#msgid#&link={1}", traceUrl, linkRow["cl_id"].ToString());
                // Every occurrence of the destination URL string is replaced by the quoted trace
                // URL, using ordinal, case-sensitive matching.
                finalHtmlBody = finalHtmlBody.Replace(destUrl, String.Format("\"{0}\"", traceUrl));
            }

            // The reads above run before Open; only the writes are inside the transaction.
            conn.Open();
            tran = conn.BeginTransaction();

            // save final html
            Tmsp.CampaignTargetFinalHtmlBodyUpdate(conn, tran, _campaign, finalHtmlBody);
            // save campaign target
            Tmsp.CampaignTargetSendUpdate(conn, tran, _campaign,
                (UseTraceCheckBox.Checked ? 1 : 0),
                TraceURLTextBox.Text,
                TestToAddrTextBox.Text);

            // send option
            SaveSendOption(conn, tran);

            // Set Send Option to WaitingSend
            Tmsp.SendOptionUpdateStatus(conn, tran, _campaign, (Int32)Tmsp.SendOptionStatus.WaitingSend);

            tran.Commit();
        }
        catch
        {
            if (tran != null) tran.Rollback();
            throw;
        }
        finally
        {
            conn.Close();
        }
        // Reached only after a successful commit.
        Response.Redirect(@"SendProperties.aspx?campaign=" + _campaign);
    }

    #endregion

    #region -- private functions --
    /// <summary>
    /// Uses its own connection. Rows[0] needs a send option row, and the DateTime cast throws if
    /// so_schedule is DBNull.
    /// </summary>
    private void SetSendOptionSchedule(out Tmsp.SendOptionFlag flag, out DateTime schedule)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            DataSet ds = Tmsp.SendOptionSelectById(conn, _campaign);
            DataRow row = ds.Tables[0].Rows[0];
            flag = (Tmsp.SendOptionFlag)row["so_flag"];
            schedule = (DateTime)row["so_schedule"];
        }
    }

    private void SaveSendOption(SqlConnection conn, SqlTransaction tran)
    {

        // Immediate send clears the Schedule bit. Scheduled send sets the bit and also writes the
        // chosen time.
        if (SendType1Radio.Checked)
        {
            Tmsp.SendOptionUpdateUnSetFlag(conn, tran, _campaign, (Int32)Tmsp.SendOptionFlag.Schedule);
        }
        else
        {
            Tmsp.SendOptionUpdateSetFlag(conn, tran, _campaign, (Int32)Tmsp.SendOptionFlag.Schedule);
            DateTime? scheduleTime = ScheduleDateTimePicker.SelectedDate;
            // When no date is picked, a fixed fallback date is stored in place of null.
            Tmsp.SendOptionUpdateSchedule(conn, tran, _campaign, scheduleTime ?? new DateTime(1899, 12, 30));
        }
    }

    #endregion
}
