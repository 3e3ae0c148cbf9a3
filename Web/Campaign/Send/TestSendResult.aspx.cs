/*
 * Runs a test send of one campaign to a single address and shows the resulting test log in a grid.
 * Page_Load reads the campaign Guid from the request into _campaign on every load, so the AJAX
 * handler and data methods that follow all work on that campaign. An AJAX request starts the send,
 * and only on success waits and binds the log. Any failure shows its message in red in
 * AlertMsgLabel.
 */
using System;
using Telerik.Web.UI;
using System.Data;
using System.Data.SqlClient;

using TABS.Mailer;
using Tmsp = TABS.Mailer.StgBase.Tmsp;

public partial class Campaign_Send_TestSendResult : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected Telerik.Web.UI.RadCodeBlock cb1;
    protected System.Web.UI.ScriptManager MainScriptManager;
    protected Telerik.Web.UI.RadToolBar DomainConnToolBar;
    protected Telerik.Web.UI.RadGrid CampaignTestResultGrid;
    protected System.Web.UI.WebControls.Label AlertMsgLabel;
    protected Telerik.Web.UI.RadAjaxManager RadAjaxManager;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    private Guid _campaign;

    protected void Page_Load(object sender, EventArgs e)
    {
        _campaign = WebParam.GetGuidParamValue("campaign");
    }

   
    protected void RadAjaxManager_AjaxRequest(object sender, AjaxRequestEventArgs e)
    {
        string[] Arguments = e.Argument.Split('|');
        string ActionName = Arguments[0];

        if (ActionName == "RequestTestSend")
        {
            bool ret = RequestTestSend(Arguments[1]);

            if (ret)
            {
                // Waits a fixed 20 seconds before reading the test log, then binds whatever rows
                // exist at that moment.
                System.Threading.Thread.Sleep(20000);
                LoadCampaignTestLog(_campaign);

                AlertMsgLabel.ForeColor = System.Drawing.Color.Blue;
                AlertMsgLabel.Text = "메일 발송 테스트를 성공적으로 마쳤습니다.";
            }
        }
    }


    /// <summary>
    /// Returns true only when the address is valid and every step before Commit succeeds. It
    /// returns false, with the message already put in AlertMsgLabel, on any exception, including an
    /// invalid address.
    /// </summary>
    private bool RequestTestSend(string email)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        
        {
            SqlTransaction transaction = null;
            ServiceCommand cmmd = new ServiceCommand();
            bool ret = false;
            try
            {
                DataSet ds = Tmsp.CampaignTargetSelectById(conn, _campaign);
                // Takes the first row only, so an empty result throws and ends up in the catch
                // below.
                DataRow dr = ds.Tables[0].Rows[0];

                string htmlbody = dr["ct_htmlbody"] as string;


                conn.Open();
                transaction = conn.BeginTransaction();

                if (WebUtils.ValidationEmail(email) == true)
                {
                    // Copies the body to the final body, clears the previous test log, sets the
                    // test recipient and calls TestSending, all before Commit, inside one
                    // transaction.
                    Tmsp.CampaignTargetFinalHtmlBodyUpdate(conn, transaction, _campaign, htmlbody);
                    Tmsp.CampaignTestLogDelete(conn, transaction, _campaign);
                    Tmsp.CampaignTargetUpdateTestToAddr(conn, transaction, _campaign, email);
                    cmmd.TestSending(_campaign);

                    ret = true;

                    transaction.Commit();
                }
                else
                { 
                   throw new Exception("유효한 이메일 주소를 입력해주십시오.");
                }
        
            }
            catch (Exception ex)
            {
                AlertMsgLabel.ForeColor = System.Drawing.Color.Red;
                AlertMsgLabel.Text = ex.Message;

                // transaction is still null when the failure came before BeginTransaction, such as
                // in the initial select.
                if (transaction != null)
                    transaction.Rollback();
            }
            finally
            {
                conn.Close();
            }

            return ret;
        }
    }


    private void LoadCampaignTestLog(Guid campaign)
    {
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            DataSet ds = Tmsp.CampaignTestLogSelectById(conn, _campaign);

            CampaignTestResultGrid.DataSource = ds;
            CampaignTestResultGrid.DataBind();
        }

    }

    protected string GetErrorTypeLog(int type)
    {
        // Any value that matches no case below returns an empty string.
        Tmsp.SmtpsErrType err_type = (Tmsp.SmtpsErrType)type;
        string errorlog = "";
        switch (err_type)
        {
            case Tmsp.SmtpsErrType.None: errorlog = "없음"; break;
            case Tmsp.SmtpsErrType.Dns: errorlog = "DNS"; break;
            case Tmsp.SmtpsErrType.Tcp: errorlog = "TCP"; break;
            case Tmsp.SmtpsErrType.Smtp: errorlog = "SMTP"; break;
            case Tmsp.SmtpsErrType.System: errorlog = "SYSTEM"; break;
        }

        return errorlog;
    }

}
