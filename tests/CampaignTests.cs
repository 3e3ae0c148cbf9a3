/*
 * Exercises the campaign property pages, the targeting view, the send step and the test send. Each
 * test creates a campaign with Db.Campaign and keeps the returned number to write straight into
 * its SendQueue_, SendLog_ and EventLog rows. Status and Mailer.Commands then confirm that each
 * button reached both the SendOption row and the mailer service. Ticks fires the two refresh
 * timers and checks the queue and log counts that each timer reports.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Campaign properties and the send flow, through the running site.</summary>
public class CampaignTests
{
    readonly Site site = new Site();

    /// <summary>
    /// Returns the boxed so_status, which the tests compare with int literals.
    /// </summary>
    static object Status(Guid id) { return Db.Scalar("SELECT so_status FROM SendOption WHERE c_id = @p0", id); }

    /// <summary>Posts both timers' ticks as the browser does: each answer redraws its own panel with the
    /// new count and not the other panel. Returns the log-length tick's answer.</summary>
    static string Ticks(Site site, int queue, int log)
    {
        string tick = site.Tick("MainScriptManager", "SendUpdatePanel", "SendQTimer");
        Assert.Contains("SendQueueSizeLabel\">" + queue + "<", tick);
        Assert.DoesNotContain("LogQueueSizeLabel", tick);
        tick = site.Tick("MainScriptManager", "SendUpdatePanel2", "SendQTimer2");
        Assert.Contains("LogQueueSizeLabel\">" + log + "<", tick);
        Assert.DoesNotContain("SendQueueSizeLabel", tick);
        return tick;
    }

    [Fact]
    public void SendPropertiesTogglesStatusAndRefreshesCounts()
    {
        Guid id = Guid.NewGuid();
        // Status 2 shows the start label and a help link to the documentation root.
        int no = Db.Campaign(id, 1, "속성 " + id, 2);
        site.Get("Campaign/Send/SendProperties.aspx?campaign=" + id);
        Assert.Contains("StatusLabel\">발송 시작<", site.Html);
        Assert.Contains("href=\"http://docs.example/ko/mailer/4.6/\"", site.Html);

        // The button toggles status 2 to 4 and sends STOP with the campaign id to the mailer; a
        // second press returns it to 2.
        site.Click("ChangeStatusButton");
        Assert.Equal(4, Status(id));
        Assert.Contains("STOP " + id, Mailer.Commands());
        Assert.Contains("StatusLabel\">발송 중단<", site.Html);
        site.Click("ChangeStatusButton");
        Assert.Equal(2, Status(id));

        Db.Scalar("INSERT INTO SendQueue_" + no + " VALUES (1, 'a@example.com')");
        Db.Scalar("INSERT INTO SendLog_" + no + " VALUES ('a@example.com', 0, 'ok', GETDATE())");
        // Event type 2 is shown as the warning label in the row that carries the message.
        Db.Scalar("INSERT INTO EventLog (c_id, el_type, el_time, el_message) VALUES (@p0, 2, GETDATE(), '큐 지연')", id);
        Assert.Contains("<td>경고</td>", site.Row("큐 지연", Ticks(site, 1, 1)));

        // With status 1 set directly, Refresh shows the waiting label and the notice panel, and
        // the toggle button is gone.
        Db.Scalar("UPDATE SendOption SET so_status = 1 WHERE c_id = @p0", id);
        site.Click("RefreshButton");
        Assert.Contains("StatusLabel\">발송 대기<", site.Html);
        Assert.Contains("id=\"NoticePanel\"", site.Html);
        Assert.DoesNotContain("id=\"ChangeStatusButton\"", site.Html);

        Guid secure = Guid.NewGuid();
        // Type 3 campaigns get a help link to the secure summary topic instead of the
        // documentation root.
        Db.Campaign(secure, 3, "보안 " + secure, 4);
        site.Get("Campaign/Send/SendProperties.aspx?campaign=" + secure);
        Assert.Contains("href=\"http://docs.example/ko/mailer/4.6/index.html?topic=html/server/cp_secure_summary.htm\"", site.Html);
    }

    [Fact]
    public void RelayPropertiesToggleAndDeleteQueueAndLog()
    {
        Guid id = Guid.NewGuid();
        int no = Db.Campaign(id, 2, "릴레이 속성 " + id, 2);
        Db.Scalar("INSERT INTO SendQueue_" + no + " VALUES (1, 'a@example.com')");
        Db.Scalar("INSERT INTO SendLog_" + no + " VALUES ('a@example.com', 0, 'ok', GETDATE())");
        site.Get("Campaign/Relay/SendProperties.aspx?campaign=" + id);
        Assert.Contains("SendQueueSizeLabel\">1<", site.Html);
        // The second queue and log rows are added after the page loads, so counts of 2 prove the
        // timers query again.
        Db.Scalar("INSERT INTO SendQueue_" + no + " VALUES (2, 'b@example.com')");
        Db.Scalar("INSERT INTO SendLog_" + no + " VALUES ('b@example.com', 0, 'ok', GETDATE())");
        Ticks(site, 2, 2);

        site.Click("ChangeStatusButton");
        Assert.Equal(4, Status(id));
        Assert.Contains("STOP " + id, Mailer.Commands());
        // Clearing the queue leaves both log rows in place; the log has its own delete button.
        site.Click("DeleteSendQueueButton");
        Assert.Equal(0, Db.Scalar("SELECT CAST(COUNT(*) AS int) FROM SendQueue_" + no));
        Assert.Equal(2, Db.Scalar("SELECT CAST(COUNT(*) AS int) FROM SendLog_" + no));
        site.Click("DeleteLogButton");
        Assert.Equal(0, Db.Scalar("SELECT CAST(COUNT(*) AS int) FROM SendLog_" + no));
    }

    [Fact]
    public void TargetingViewShowsTargetScheduleAndAttachments()
    {
        Guid id = Guid.NewGuid();
        // Flag 1 shows the scheduled-send label. The attachment list numbers each file and
        // HTML-encodes the ampersand.
        Db.Campaign(id, 1, "타게팅 " + id, 1, 1);
        Db.Scalar("INSERT INTO CampaignAttach (c_id, ca_filename) VALUES (@p0, 'a&b.pdf')", id);
        site.Get("Campaign/Send/TargetingView.aspx?campaign=" + id);
        Assert.Contains("SubjectLabel\">타게팅 " + id + " 제목<", site.Html);
        // The body's anchor is shown without its href, so the preview link goes nowhere.
        Assert.Contains("<a  target=\"_blank\">링크", site.Html);
        Assert.Contains("UseTraceLabel\">사용함<", site.Html);
        Assert.Contains("ScheduleLabel\">예약 발송<", site.Html);
        Assert.Contains("AttachLabel\">1. a&amp;b.pdf<br /><", site.Html);

        // With flag 0 and no attachments, the view switches to the normal-send label and the
        // "none" label.
        Db.Scalar("UPDATE SendOption SET so_flag = 0 WHERE c_id = @p0", id);
        Db.Scalar("DELETE FROM CampaignAttach WHERE c_id = @p0", id);
        site.Get("Campaign/Send/TargetingView.aspx?campaign=" + id);
        Assert.Contains("ScheduleLabel\">일반 발송<", site.Html);
        Assert.Contains("AttachLabel\">없음<", site.Html);
    }

    [Fact]
    public void CampaignSendSavesAndSendsWithTracedLinks()
    {
        Guid id = Guid.NewGuid();
        Db.Campaign(id, 1, "발송 단계 " + id, 0);
        // The stored destination keeps its surrounding quotes, as the link table holds them.
        Db.Scalar("INSERT INTO CampaignLink (c_id, cl_destUrl) VALUES (@p0, '\"http://a.example/\"')", id);
        int link = (int)Db.Scalar("SELECT cl_id FROM CampaignLink WHERE c_id = @p0", id);
        site.Get("Campaign/Send/CampaignSend.aspx?campaign=" + id);
        Assert.Contains("value=\"http://trace.example/\"", site.Html);
        Assert.Contains("return PrevButtonClientClick()", site.Html);

        // The second send type saves flag 1 and takes the schedule from the picker; the test
        // address is saved at the same time.
        site.Click("SaveButton", "TestToAddrTextBox", "new@example.com", "SendType", "SendType2Radio", "ScheduleDateTimePicker", "2027-05-06T07:08");
        Assert.Equal("new@example.com", Db.Scalar("SELECT ct_test_toaddr FROM CampaignTarget WHERE c_id = @p0", id));
        Assert.Equal(1, Db.Scalar("SELECT so_flag FROM SendOption WHERE c_id = @p0", id));
        Assert.Equal(new DateTime(2027, 5, 6, 7, 8, 0), Db.Scalar("SELECT so_schedule FROM SendOption WHERE c_id = @p0", id));

        // The first send type clears the flag, sets status 1 and redirects to the properties page.
        // The final body's anchor then points to LinkClick with the campaign, the #msgid#
        // placeholder and the link id.
        site.Click("SendButton", "SendType", "SendType1Radio");
        Assert.Contains("SendProperties.aspx?campaign=" + id, site.Url);
        Assert.Equal(1, Status(id));
        Assert.Equal(0, Db.Scalar("SELECT so_flag FROM SendOption WHERE c_id = @p0", id));
        string final = (string)Db.Scalar("SELECT ct_final_htmlbody FROM CampaignTarget WHERE c_id = @p0", id);
        Assert.Contains("HREF=\"http://127.0.0.1:8080/Trace/LinkClick.aspx?campaign=" + id + "&msgid=#msgid#&link=" + link + "\"", final);

        site.Get("Campaign/Send/CampaignSend.aspx?campaign=" + id);
        // PrevButton goes back to the link step.
        site.Click("PrevButton");
        Assert.Contains("MailMessageLink.aspx?campaign=" + id, site.Url);

        // a schedule year that the database refuses: each button shows the error, saves nothing and stays
        Db.Scalar("UPDATE SendOption SET so_status = 0 WHERE c_id = @p0", id);
        // Status is reset to 0 first, so the Status check in the loop can show that no button
        // started the send.
        foreach (string button in new[] { "SaveButton", "SendButton", "PrevButton" })
        {
            site.Get("Campaign/Send/CampaignSend.aspx?campaign=" + id);
            // Site.Click throws when the page answers with an error. The test address saved
            // earlier must survive all three buttons.
            Assert.Throws<Exception>(() => site.Click(button, "TestToAddrTextBox", "typo@example.com", "SendType", "SendType2Radio", "ScheduleDateTimePicker", "0207-05-06T07:08"));
            Assert.Contains("CampaignSend.aspx?campaign=" + id, site.Url);
            Assert.Equal("new@example.com", Db.Scalar("SELECT ct_test_toaddr FROM CampaignTarget WHERE c_id = @p0", id));
            Assert.Equal(0, Status(id));
        }
    }

    [Fact]
    public void TestSendRefusesAnInvalidAddress()
    {
        Guid id = Guid.NewGuid();
        Db.Campaign(id, 1, "테스트 " + id, 0);
        site.Get("Campaign/Send/TestSendResult.aspx?campaign=" + id);
        // The test send request carries the address after "|"; an invalid one leaves the stored
        // test address alone and sends no TEST command.
        site.PostBack("RadAjaxManager", "RequestTestSend|not-an-address");
        Assert.Matches("<span id=\"AlertMsgLabel\" style=\"color:Red;\">유효한 이메일 주소를 입력해주십시오.</span>", site.Html);
        Assert.Equal("test@example.com", Db.Scalar("SELECT ct_test_toaddr FROM CampaignTarget WHERE c_id = @p0", id));
        Assert.DoesNotContain("TEST " + id, Mailer.Commands());
    }
}
