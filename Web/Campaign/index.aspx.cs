/*
 * Code-behind for a status page that, on first load only, fills labels with product version,
 * formatted license key, license type and status, service state and database usage, all read
 * through Tmsp calls on fresh connections built from GlobalConfig.ConnString. The event log grid
 * is filled separately whenever the grid asks for data, and GetEventType maps a numeric event type
 * to display text. GetValue looks up one named attribute in the configuration table that
 * LoadProductInfo reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TABS.Mailer.StgBase;
using Tmsp = TABS.Mailer.StgBase.Tmsp;
using TABS.Mailer;

public partial class Campaign_Default: System.Web.UI.Page
{
    /// <summary>
    /// Starts as "none" and is cleared only when the signed-in account's type is 1.
    /// </summary>
    protected string _inputLicenseCssClass = "none";

    protected System.Web.UI.ScriptManager MainScriptManager;
    protected Control_TitleControl TitleControl1;
    protected Control_HelpLinkButtonControl HelpLinkButtonControl1;
    protected Label VersionLabel;
    protected Label TypeLabel;
    protected Label LicKeyLabel;
    protected Label LicCheckLabel;
    protected Label ServiceLabel;
    protected Control_TitleControl DatabaseTitle;
    protected Label DatabaseUsageLabel;
    protected Label PercentageLabel;
    protected Control_TitleControl EvtLogTitle;
    protected Telerik.Web.UI.RadGrid EventLogGrid;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Labels are filled only on the first request, so postbacks keep the values they already
        // hold.
        if (IsPostBack == false)
        {
            LoadProductInfo();
            LoadDatabaseInfo();
            string loginId = HttpContext.Current.User.Identity.Name;
            // A login with no matching row yields 0, which leaves the CSS class at "none".
            int accType = GetAccountType(loginId);
            if (accType == 1)
            {
                _inputLicenseCssClass = "";
            }

        }
    }

    /// <summary>
    /// Returns lu_type from the first row returned for the login name, or 0 when no row comes back;
    /// the direct int cast expects an integer column.
    /// </summary>
    private int GetAccountType(string loginId)
    {
        int accType = 0;
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        DataSet result = Tmsp.LoginUserSelectByName(conn, loginId);
        if (result.Tables[0].Rows.Count > 0)
        {
            DataRow row = result.Tables[0].Rows[0];
            accType = (int)row["lu_type"];
        }
        return accType;
    }

    /// <summary>
    /// The grid raises this whenever it needs rows; setting DataSource is enough here, because the
    /// grid binds by itself after the handler.
    /// </summary>
    protected void EventLogGrid_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        DataSet result = Tmsp.SystemEventLogSelectAll(conn);

        EventLogGrid.DataSource = result;
    }

    private void LoadProductInfo()
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        DataSet result = Tmsp.GlobalConfigSelectAll(conn);

        if (result.Tables[0].Rows.Count > 0)
        {
            DataTable dt = result.Tables[0];
            // A missing attribute comes back as an empty string. Substring(0,1) then throws, so
            // the version needs at least two characters. For example, "412" is shown as "4.1.2".
            string version = GetValue(dt, "Version");
            VersionLabel.Text = string.Format("{0}.{1}.{2}",
                version.Substring(0,1),
                version.Substring(1, 1),
                version.Substring(2));

            string licKey = GetValue(dt, "LicenseKey");
            // Splits the key into groups of 7, 7 and the rest, so it needs at least 14 characters.
            // For example, a 20-character key is shown as 7-7-6.
            LicKeyLabel.Text = string.Format("{0}-{1}-{2}",
                licKey.Substring(0, 7),
                licKey.Substring(7, 7),
                licKey.Substring(14));

            string licType = GetValue(dt, "LicenseType");
            // A code outside 1 to 6 leaves TypeLabel with its existing text.
            switch(licType)
            {
                case "1": TypeLabel.Text = "TABS Mailer 4 Professional"; break;
                case "2": TypeLabel.Text = "TABS Mailer 4 Enterprise"; break;
                case "3": TypeLabel.Text = "TABS Mailer 4 Professional(x64)"; break;
                case "4": TypeLabel.Text = "TABS Mailer 4 Enterprise(x64)"; break;
                case "5": TypeLabel.Text = "TABS Mailer 4 Freeware"; break;
                case "6": TypeLabel.Text = "TABS Mailer 4 Enterprise SecurePDF"; break;
            }

            bool valid = GetValue(dt, "LicenseValid") == "true";
            bool trial = GetValue(dt, "LicenseTrial") == "true";
            string licMessage = GetValue(dt, "LicenseMessage");

            // The trial flag is checked before LicenseValid, so a trial license shows its install
            // and expiry dates and message whatever its validity.
            if (trial)
            {
                string instDate = GetValue(dt, "LicenseInstallDate");
                string expDate = GetValue(dt, "LicenseExpireDate");
                LicCheckLabel.Text = string.Format("시험판<br />설치일:{0}<br />만료일:{1}<br />{2}",
                    instDate, expDate, licMessage);
            }
            else
            {
                LicCheckLabel.Text = valid ? "정상" : licMessage;
            }
        }

        // Service 상태 확인
        ServiceCommand cmd = new ServiceCommand();
        if (cmd.IsRunService)
        {
            ServiceLabel.Text = "TABS Mailer 4 Service가 실행 중입니다.";
        }
        else
        {
            ServiceLabel.Text = "TABS Mailer 4 Service가 종료되어 있습니다. 서비스 관리 도구에서 해당 서비스를 시작 시키십시오.";
        }
    }

    private string GetValue(DataTable dt, string attrName)
    {
        // Builds a DataTable.Select filter on gc_attr_name. Only the first match is used, and its
        // value is cast to string.
        DataRow[] rows = dt.Select(string.Format("gc_attr_name='{0}'", attrName));
        if (rows.Length > 0)
        {
            return (string)rows[0]["gc_attr_value"];
        }
        else
        {
            return "";
        }
    }

    private void LoadDatabaseInfo()
    {
        SqlConnection conn = new SqlConnection(GlobalConfig.ConnString);
        int spaceUsed = Tmsp.SpaceUsed(conn);
        // Integer division truncates, so the raw value is treated as KB. For example, 5,242,880
        // becomes 5120 MB.
        int spaceUsedMB = spaceUsed / 1024;
        DatabaseUsageLabel.Text = string.Format("{0} MB", spaceUsedMB);

        // The percentage is taken against 10240 MB. For example, 5120 MB gives 50, and usage above
        // 10240 MB shows more than 100%.
        float spaceUsedPer = (float)spaceUsedMB / (1024f * 10f) * 100;
        PercentageLabel.Text = string.Format("{0}%", Math.Round(spaceUsedPer, 0));
    }

    protected string GetEventType(int type)
    {
        string evtLogType = "";
        Tmsp.EventLogType typ = (Tmsp.EventLogType)type;
        // A value outside the three named cases returns an empty string.
        switch (typ)
        { 
            case Tmsp.EventLogType.Information:
                evtLogType = "정보";
                break;
            case Tmsp.EventLogType.Warning:
                evtLogType = "경고";
                break;
            case Tmsp.EventLogType.Error:
                evtLogType = "오류";
                break;
        }
        return evtLogType;
    }
}
