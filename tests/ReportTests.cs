/*
 * Checks the error report and the relay send options through the running site, against rows
 * written directly by the test. Addresses carry a tag taken from the campaign Guid because Contact
 * is shared by every test. The options test shows that one Apply either saves every page's fields
 * and sends one STOP, or saves nothing.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

/// <summary>The error report and the relay send options, through the running site.</summary>
public class ReportTests
{
    readonly Site site = new Site();

    [Fact]
    public void ErrorReportFiltersExportsAndMarksFailedAddresses()
    {
        Guid id = Guid.NewGuid(), other = Guid.NewGuid();
        int no = Db.Campaign(id, 2, "오류 " + id, 2);
        DateTime day = DateTime.Today.AddDays(-3);
        // The first eight hex digits of the id keep this run's addresses apart from other rows in
        // the shared Contact table.
        string tag = id.ToString("N").Substring(0, 8);
        Db.Scalar("INSERT INTO SendLog_" + no + " VALUES (@p0, 0, 'ok', @p1)", "ok" + tag + "@example.com", day);
        for (int i = 0; i < 3; i++)
        {
            string to = "f" + i + tag + "@example.com";
            // Error types 1 to 3 at 23:00 on day, day+1 and day+2. The matching contacts are
            // stored in upper case to test matching that ignores case.
            Db.Scalar("INSERT INTO SendLog_" + no + " VALUES (@p0, @p1, 'fail', @p2)", to, i + 1, day.AddDays(i).AddHours(23));
            Db.Scalar("INSERT INTO Contact (ab_id, c_name, c_email, c_subscribe) VALUES (@p0, 'n', @p1, 1)", Guid.NewGuid(), to.ToUpperInvariant());
        }

        site.Get("Campaign/Report/ErrorEmail.aspx?campaign=" + id);
        // Type 1 is shown as DNS and type 3 as SMTP; the success row never appears.
        Assert.Contains("<td>DNS</td>", site.Row("f0" + tag));
        Assert.Contains("<td>SMTP</td>", site.Row("f2" + tag));
        Assert.DoesNotContain("ok" + tag, site.Html);

        string d = day.AddDays(1).ToString("yyyy-MM-dd");
        // f1 at 23:00 still shows with begin and end on the same day, so the page covers the whole
        // end day.
        site.Click("ApplyButton", "BeginDatePicker", d, "EndDatePicker", d);
        Assert.Contains("f1" + tag, site.Html);
        Assert.DoesNotContain("f0" + tag, site.Html);
        Assert.DoesNotContain("f2" + tag, site.Html);
        // The href is HTML-encoded in the page, so it is decoded before use. It is then resolved
        // against the page URL and fetched by a fresh Site, and the CSV keeps the same date range.
        string export = HttpUtility.HtmlDecode(Regex.Match(site.Html, "id=\"ExportLink\" href=\"([^\"]*)\"").Groups[1].Value);
        Assert.Contains("cno=" + no + "&begin=", export);
        string csv = new Site().Send(new Uri(new Uri(site.Url), export).ToString(), null, null);
        Assert.Contains("f1" + tag, csv);
        Assert.DoesNotContain("f2" + tag, csv);

        site.Click("ApplyButton", "NoRangeCheckBox", "on");
        Assert.Contains("f0" + tag, site.Html);
        Assert.Contains("f2" + tag, site.Html);

        // The upper-case contact is found from the lower-case log address and marked with
        // subscribe 2.
        site.PostBack("DelFailedMailLink", "");
        Assert.Equal(2, Db.Scalar("SELECT c_subscribe FROM Contact WHERE c_email = @p0", ("f0" + tag + "@example.com").ToUpperInvariant()));

        int otherNo = Db.Campaign(other, 2, "다른 " + other, 2);
        // This campaign's connection string names another catalog, and its failed address's
        // contact here stays at 1.
        Db.Scalar("UPDATE CampaignTarget SET ct_connstr = 'Data Source=x;Initial Catalog=Other' WHERE c_id = @p0", other);
        Db.Scalar("INSERT INTO SendLog_" + otherNo + " VALUES (@p0, 3, 'fail', GETDATE())", "o" + tag + "@example.com");
        Db.Scalar("INSERT INTO Contact (ab_id, c_name, c_email, c_subscribe) VALUES (@p0, 'n', @p1, 1)", Guid.NewGuid(), "o" + tag + "@example.com");
        site.Get("Campaign/Report/ErrorEmail.aspx?campaign=" + other);
        site.PostBack("DelFailedMailLink", "");
        Assert.Equal(1, Db.Scalar("SELECT c_subscribe FROM Contact WHERE c_email = @p0", "o" + tag + "@example.com"));
    }

    [Fact]
    public void SendOptionsApplyAllFieldsOrNone()
    {
        Guid id = Guid.NewGuid();
        // Flag 2 | 16 shows both Outbound and SaveSendLog as checked.
        Db.Campaign(id, 2, "옵션 " + id, 2, 2 | 16);
        site.Get("Campaign/Relay/SendOptions.aspx?campaign=" + id);
        Assert.Contains("value=\"helo.example\"", site.Html);
        Assert.Matches("OutboundCheckBox\"[^>]*checked", site.Html);
        Assert.Matches("SaveSendLogCheckBox\"[^>]*checked", site.Html);

        // A null value leaves Outbound unchecked. Afterwards the flag is 16 | 32: bit 2 is cleared
        // and bit 32 comes from the multi-send box. The 300-character HELO name is stored cut to
        // 256.
        site.Click("ApplyButton", "CampaignConfigPage$NameTextBox", "새 이름 " + id, "HeloDomainPage$DNSNameTextBox", new string('h', 300),
            "HeloDomainPage$GlobalHostNameTextBox", "mail.example", "RetryPage$MaxSendTextBox", "5", "OutboundPage$PortTextBox", "587",
            "OutboundPage$OutboundCheckBox", null, "EtcPage$UseMultiSendCheckBox", "on");
        Assert.Equal("새 이름 " + id, Db.Scalar("SELECT c_name FROM Campaign WHERE c_id = @p0", id));
        Assert.Equal(new string('h', 256), Db.Scalar("SELECT so_helo_domain FROM SendOption WHERE c_id = @p0", id));
        Assert.Equal(5, Db.Scalar("SELECT so_max_send FROM SendOption WHERE c_id = @p0", id));
        Assert.Equal(587, Db.Scalar("SELECT so_out_port FROM SendOption WHERE c_id = @p0", id));
        Assert.Equal(16 | 32, Db.Scalar("SELECT so_flag FROM SendOption WHERE c_id = @p0", id));
        Assert.Equal("mail.example", Db.Scalar("SELECT sc_attr_value FROM SmtpConfig WHERE sc_attr_name = 'GlobalHostName'"));
        Assert.Single(Regex.Matches(Mailer.Commands(), "STOP " + id));

        // The port "x" is rejected, so neither the name nor the HELO domain changes, and no second
        // STOP is sent.
        site.Click("ApplyButton", "CampaignConfigPage$NameTextBox", "실패", "HeloDomainPage$DNSNameTextBox", "fail.example", "OutboundPage$PortTextBox", "x");
        Assert.Equal("새 이름 " + id, Db.Scalar("SELECT c_name FROM Campaign WHERE c_id = @p0", id));
        Assert.Equal(new string('h', 256), Db.Scalar("SELECT so_helo_domain FROM SendOption WHERE c_id = @p0", id));
        Assert.Single(Regex.Matches(Mailer.Commands(), "STOP " + id));
    }
}
