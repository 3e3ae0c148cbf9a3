/*
 * Calls the Tmsp data-layer methods directly with SqlConnection objects, the way the pages call
 * them, and checks the DataSets they return. The constructor makes sure the Initializer has built
 * the database before the first test. Each test works on its own address book or on fixed table
 * numbers, which it drops and recreates so that runs repeat.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using TABS.Mailer.StgBase;
using Xunit;

/// <summary>The data layer's own rules, called as the pages call it, against the SQL Server stand-in.</summary>
public class DataLayerTests
{
    /// <summary>
    /// The flag is static because xUnit makes a new instance per test. Parallel runs are turned off
    /// for the assembly, so the flag is never raced.
    /// </summary>
    static bool ready;

    public DataLayerTests()
    {
        if (!ready) { InitializerTests.RunInitializer(); ready = true; }
    }

    /// <summary>
    /// Returns a new connection each call, not yet opened; the Tmsp select methods receive it in
    /// that state.
    /// </summary>
    static SqlConnection Conn() { return new SqlConnection(Db.ConnString); }

    [Fact]
    public void ContactPageFiltersCountsAndPages()
    {
        Guid book = Guid.NewGuid(), other = Guid.NewGuid();
        using (SqlConnection conn = Conn())
        {
            conn.Open();
            // Mixed-case names in one book, plus a kim9 in another book that must never be
            // counted.
            foreach (string name in new[] { "Kim1", "kim2", "KIM3", "lee1", "lee2" })
                Tmsp.ContactInsert(conn, null, book, name, name + "@example.com", 1, null, null, null, null, null);
            Tmsp.ContactInsert(conn, null, other, "kim9", "kim9@example.com", 1, null, null, null, null, null);
        }
        // The filter fragment ends in AND, so it is joined in front of the rest of the condition.
        // Table 0 holds the total count and table 1 holds the page rows.
        DataSet all = Tmsp.ContactSelectPage(Conn(), book, 0, 10, "1=1 AND");
        Assert.Equal(5, all.Tables[0].Rows[0][0]);
        Assert.Equal(5, all.Tables[1].Rows.Count);

        // Three names match "kim" regardless of case. Page index 1 with size 2 holds only the
        // third, KIM3, while the total stays 3.
        DataSet page = Tmsp.ContactSelectPage(Conn(), book, 1, 2, "c_name LIKE '%kim%' AND c_email LIKE '%example%' AND");
        Assert.Equal(3, page.Tables[0].Rows[0][0]);
        Assert.Single(page.Tables[1].Rows);
        Assert.Equal("KIM3", page.Tables[1].Rows[0]["c_name"]);
    }

    [Fact]
    public void ErrorLogKeepsFailedRowsWithinTopAndDates()
    {
        Db.Scalar("DROP TABLE IF EXISTS SendLog_9001");
        Db.Scalar("CREATE TABLE SendLog_9001 (sl_to nvarchar(256), sl_err_type int, sl_message nvarchar(max), sl_time datetime)");
        var day = new DateTime(2026, 3, 1);
        // One success row on day+1 and three type-3 failures at noon on day, day+1 and day+2.
        Db.Scalar("INSERT INTO SendLog_9001 VALUES ('ok@example.com', 0, 'ok', @p0)", day.AddDays(1));
        for (int i = 0; i < 3; i++)
            Db.Scalar("INSERT INTO SendLog_9001 VALUES (@p0, 3, 'fail', @p1)", "f" + i + "@example.com", day.AddDays(i).AddHours(12));

        // Top 0 returns every failure and no success row. Top 2 returns the newest first: f2, then
        // f1.
        Assert.Equal(3, Tmsp.SendLogSelectErrorAll(Conn(), 9001, 0, SqlDateTime.Null, SqlDateTime.Null).Tables[0].Rows.Count);
        DataTable top = Tmsp.SendLogSelectErrorAll(Conn(), 9001, 2, SqlDateTime.Null, SqlDateTime.Null).Tables[0];
        Assert.Equal(new[] { "f2@example.com", "f1@example.com" }, new[] { top.Rows[0]["sl_to"], top.Rows[1]["sl_to"] });
        // The end bound is day+2 at midnight, so f2 at noon that day is excluded and only f1
        // remains. With an open end, both f1 and f2 are returned.
        DataTable range = Tmsp.SendLogSelectErrorAll(Conn(), 9001, 0, day.AddDays(1), day.AddDays(2)).Tables[0];
        Assert.Equal("f1@example.com", Assert.Single(range.Rows.Cast<DataRow>())["sl_to"]);
        Assert.Equal(2, Tmsp.SendLogSelectErrorAll(Conn(), 9001, 0, day.AddDays(1), SqlDateTime.Null).Tables[0].Rows.Count);
    }

    [Fact]
    public void SpaceUsedReportsCampaignTablesAndDatabase()
    {
        foreach (string table in new[] { "SendQueue_9002", "SendLog_9002", "MsgQueue_9002" })
        {
            Db.Scalar("DROP TABLE IF EXISTS " + table);
            Db.Scalar("CREATE TABLE " + table + " (id int, body nvarchar(max))");
        }
        // Only the log table gets data, a row of 100000 characters, so its reserved size must be
        // above zero.
        Db.Scalar("INSERT INTO SendLog_9002 VALUES (1, @p0)", new string('x', 100000));
        DataSet ds = Tmsp.SpaceUsed(Conn(), 9002);
        Assert.Equal(3, ds.Tables.Count);
        // Names are compared in lower case because the returned case is not fixed.
        Assert.Equal(new[] { "sendqueue_9002", "sendlog_9002", "msgqueue_9002" },
            new[] { ds.Tables[0].Rows[0]["name"], ds.Tables[1].Rows[0]["name"], ds.Tables[2].Rows[0]["name"] }.Select(n => ((string)n).ToLower()));
        Assert.Matches(@"^\d+ KB$", (string)ds.Tables[1].Rows[0]["reserved"]);
        Assert.True(long.Parse(((string)ds.Tables[1].Rows[0]["reserved"]).Split(' ')[0]) > 0);
        // The one-argument overload reports the size of the whole database as a single number.
        Assert.True(Tmsp.SpaceUsed(Conn()) > 1024);
    }
}
