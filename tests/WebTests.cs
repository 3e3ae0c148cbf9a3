/*
 * Loads the dashboard and the two campaign lists through the running site after writing licence
 * settings, events and campaigns straight into the database. The dashboard is read once with the
 * mailer running and once with it stopped. The list test uses all three campaign types to show
 * which list holds each one.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The dashboard, the campaign lists and the help link, through the running site.</summary>
public class WebTests
{
    readonly Site site = new Site();

    [Fact]
    public void DashboardShowsVersionLicenceServiceUsageAndEvents()
    {
        // The 20-character key is shown in groups of 7, 7 and 6 joined by dashes.
        Db.SetConfig("LicenseKey", "ABCDEFGHIJKLMNOPQRST");
        Db.SetConfig("LicenseType", "2");
        Db.SetConfig("LicenseValid", "false");
        Db.SetConfig("LicenseTrial", "true");
        Db.SetConfig("LicenseMessage", "시험판 사용 중");
        Db.SetConfig("LicenseInstallDate", "2026-12-01");
        Db.SetConfig("LicenseExpireDate", "2027-01-01");
        string message = "이벤트 " + Guid.NewGuid();
        // Event type 3 is shown with the error label in the row that carries the message.
        Db.Scalar("INSERT INTO SystemEventLog (sel_type, sel_time, sel_message) VALUES (3, GETDATE(), @p0)", message);

        site.Get("Campaign/index.aspx");
        Assert.Contains(">4.6.3<", site.Html);
        Assert.Contains(">TABS Mailer 4 Enterprise<", site.Html);
        Assert.Contains(">ABCDEFG-HIJKLMN-OPQRST<", site.Html);
        Assert.Contains("시험판<br />설치일:2026-12-01<br />만료일:2027-01-01<br />시험판 사용 중", site.Html);
        Assert.Contains("Service가 실행 중입니다.", site.Html);
        Assert.Matches(@"DatabaseUsageLabel"">\d+ MB<", site.Html);
        Assert.Matches(@"PercentageLabel"">\d+%<", site.Html);
        Assert.Contains("<td>오류</td>", site.Row(message));

        Db.SetConfig("LicenseTrial", "false");
        Db.SetConfig("LicenseValid", "true");
        // The mailer is restarted in finally even if the page fails, so later tests find it
        // running.
        Mailer.Stop();
        try { site.Get("Campaign/index.aspx"); }
        finally { Mailer.Start(); }
        Assert.Contains("LicCheckLabel\">정상<", site.Html);
        Assert.Contains("Service가 종료되어 있습니다.", site.Html);
    }

    [Fact]
    public void CampaignListsShowTheirTypesWithStatusAndUsage()
    {
        Guid send = Guid.NewGuid(), secure = Guid.NewGuid(), relay = Guid.NewGuid();
        int no = Db.Campaign(send, 1, "발송 " + send, 2);
        // Types 1 and 3 both appear in the send list, and type 2 only in the relay list. Status 2
        // shows the start label and 4 shows the stop label.
        Db.Campaign(secure, 3, "보안 " + secure, 4);
        Db.Campaign(relay, 2, "릴레이 " + relay, 2);
        // A 300000-character log row makes the send campaign's usage nonzero.
        Db.Scalar("INSERT INTO SendLog_" + no + " VALUES ('a@example.com', 0, @p0, GETDATE())", new string('x', 300000));

        site.Get("Campaign/Send/CampaignList.aspx");
        Assert.Contains("MoveToCampaign('" + send + "')", site.Row("발송 " + send));
        Assert.Contains("<td>시작</td>", site.Row("발송 " + send));
        Assert.Matches(@"DatabaseUsageLabel[^>]*>[1-9][0-9.]* (KB|MB)<", site.Row("발송 " + send));
        Assert.Contains("<td>중지</td>", site.Row("보안 " + secure));
        Assert.DoesNotContain("릴레이 " + relay, site.Html);
        Assert.Contains("href=\"http://docs.example/ko/mailer/4.6/\"", site.Html);

        site.Get("Campaign/Relay/CampaignList.aspx");
        Assert.Contains("MoveToCampaign('" + relay + "')", site.Row("릴레이 " + relay));
        Assert.Contains("<td>시작</td>", site.Row("릴레이 " + relay));
        Assert.Matches(@"DatabaseUsageLabel[^>]*>\d+ KB<", site.Row("릴레이 " + relay));
        Assert.DoesNotContain("발송 " + send, site.Html);
    }
}
