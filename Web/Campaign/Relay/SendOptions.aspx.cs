/*
 * Edits a relay campaign's send options across five tab controls. On the first request, Page_Load
 * reads the campaign id and LoadSendOption fills the controls from one database row, unpacking the
 * so_flag bitmask into booleans. On Apply, UpdateCampaignNSendOption packs the controls back into
 * a bitmask and saves the campaign, its send option and the global host name in one transaction.
 * Only when that commits does ApplyButton_Click call StopCampaignSending for the campaign.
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

using TABS;
using TABS.Mailer.StgBase;
using Telerik.Web.UI;

public class Campaign_Relay_SendOptions : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected ScriptManager MainScriptManager;
    protected Control_TitleControl PageTitle;
    protected Control_HelpLinkButtonControl HelpLinkButtonControl1;
    protected RadTabStrip SendOptionTabStrip;
    protected Campaign_Control_CampaignConfig CampaignConfigPage;
    protected RadPageView RadPageView1;
    protected Campaign_Control_HeloDomain HeloDomainPage;
    protected RadPageView RadPageView2;
    protected Campaign_Control_Retry RetryPage;
    protected RadPageView RadPageView3;
    protected Campaign_Control_Outbound OutboundPage;
    protected RadPageView RadPageView4;
    protected Campaign_Control_Etc EtcPage;
    protected RadPageView RadPageView5;
    protected RadMultiPage SendOptionMultiPage;
    protected Button ApplyButton;
    protected HtmlForm form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The id is read on every request, postbacks included, because the field does not persist
        // between requests and both loading and saving depend on it.
        _campaign = WebParam.GetGuidParamValue("campaign");

        // Loading only on the first request keeps the user's posted edits from being overwritten
        // with database values before Apply reads them.
        if (!IsPostBack)
        {
            LoadSendOption();
        }

    }

    protected void ApplyButton_Click(object sender, EventArgs e)
    {
        // A failed save returns false, so the service command is skipped and sending is left as it
        // was.
        if (UpdateCampaignNSendOption())
        {
            TABS.Mailer.ServiceCommand servicecommand = new TABS.Mailer.ServiceCommand();
            servicecommand.StopCampaignSending(_campaign);
        }
    }

    Guid _campaign;

    private void LoadSendOption()
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);

        try
        {
            conn.Open();

            DataSet ds = Tmsp.SendOptionSelectById(conn, _campaign);

            // Takes the first row of the first table; a campaign with no row throws here, and the
            // finally block still closes the connection.
            DataRow row = ds.Tables[0].Rows[0];
            this.CampaignConfigPage.Campaign = (Guid)row["c_id"];

            this.HeloDomainPage.Name = row["so_helo_domain"] as string;
            string hostName = null;
            // The host name comes from the shared SMTP config rather than the campaign row, and
            // saving writes it back there, so it affects more than this campaign.
            this.HeloDomainPage.GlobalHostName = Tmsp.SmtpConfigGetValue(conn, "GlobalHostName", out hostName);

            this.RetryPage.MaxSend = (int)row["so_max_send"];
            this.RetryPage.RetryInterval = (int)row["so_retry_intv"];

            // so_flag packs several options as bits, and each option is tested on its own through
            // the helper below.
            this.OutboundPage.Apply = GetSendOptionFlag((int)row["so_flag"], Tmsp.SendOptionFlag.Relay);
            this.OutboundPage.Server = row["so_out_server"] as string;
            this.OutboundPage.Port = (int)row["so_out_port"];
            this.OutboundPage.AuthId = row["so_out_authuser"] as string;
            this.OutboundPage.Password = row["so_out_authpwd"] as string;

            this.EtcPage.CampaignType = TABS.Mailer.StgBase.Tmsp.CampaignType.Relay;
            this.EtcPage.DomainConn = GetSendOptionFlag((int)row["so_flag"], Tmsp.SendOptionFlag.DomainConn);
            this.EtcPage.DomainTimeout = GetSendOptionFlag((int)row["so_flag"], Tmsp.SendOptionFlag.DomainTimeout);
            this.EtcPage.SaveSendLog = GetSendOptionFlag((int)row["so_flag"], Tmsp.SendOptionFlag.SaveSendLog);
            this.EtcPage.UseMultiSend = GetSendOptionFlag((int)row["so_flag"], Tmsp.SendOptionFlag.UseMultiSend);
        }
        finally
        {
            conn.Close();
        }
    }

    private bool GetSendOptionFlag(int flag, Tmsp.SendOptionFlag soFlag)
    {
        // An option counts as set when ANDing its value with the stored mask is nonzero: mask 5
        // (binary 101) against value 4 gives 4, so true; against value 2 gives 0, so false.
        return (flag & (int)soFlag) > 0;
    }

    /// <summary>
    /// This is the inverse of the test above: it ORs in the value of each checked option, and
    /// unchecked options leave their bits at zero.
    /// </summary>
    private int GetSendOptionFlag()
    {
        int flag = 0;
        if (this.OutboundPage.Apply) flag |= (int)Tmsp.SendOptionFlag.Relay;
        if (this.EtcPage.DomainConn) flag |= (int)Tmsp.SendOptionFlag.DomainConn;
        if (this.EtcPage.DomainTimeout) flag |= (int)Tmsp.SendOptionFlag.DomainTimeout;
        if (this.EtcPage.SaveSendLog) flag |= (int)Tmsp.SendOptionFlag.SaveSendLog;
        if (this.EtcPage.UseMultiSend) flag |= (int)Tmsp.SendOptionFlag.UseMultiSend;

        return flag;
    }

    private bool UpdateCampaignNSendOption()
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        SqlTransaction trans = null;

        bool ret = false;

        try
        {
            conn.Open();

            // All three updates share this transaction, so the campaign, the send option and the
            // host name are saved together or not at all.
            trans = conn.BeginTransaction();

            Tmsp.CampaignUpdate(conn, trans, _campaign, this.CampaignConfigPage.Name, this.CampaignConfigPage.Description);
            Tmsp.SendOptionUpdate(conn, trans, _campaign, this.RetryPage.MaxSend, this.RetryPage.RetryInterval,
                GetSendOptionFlag(), this.HeloDomainPage.Name,
                this.OutboundPage.Server, this.OutboundPage.Port, this.OutboundPage.AuthId, this.OutboundPage.Password);

            Tmsp.SmtpConfigValueUpdate(conn, trans, "GlobalHostName", this.HeloDomainPage.GlobalHostName);

            trans.Commit();

            ret = true;
        }
        catch
        {
            // Any exception is rolled back and swallowed, and the caller sees false. trans stays
            // null if Open or BeginTransaction failed, so there is nothing to roll back then.
            if (trans != null) trans.Rollback();
        }
        finally
        {
            conn.Close();
        }

        return ret;
    }
}
