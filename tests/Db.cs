/*
 * Gives the tests direct database access. Scalar runs any statement with positional parameters,
 * SetConfig replaces one GlobalConfig entry, and Campaign builds a campaign's rows and
 * per-campaign tables. Drop and Psql reach the PostgreSQL server through the psql client to remove
 * or create the database itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

/// <summary>Test access to the database through the SQL Server stand-in, as the programs reach it.</summary>
static class Db
{
    /// <summary>
    /// Pooling=false makes each Scalar call open a real connection, so none outlives a dropped
    /// database.
    /// </summary>
    public const string ConnString = @"Data Source=(local)\TabsMailer4;Initial Catalog=TabsMailer4;User ID=sa;Password=x;Pooling=false";

    public static object Scalar(string sql, params object[] values)
    {
        using (var conn = new SqlConnection(ConnString))
        using (var cmd = new SqlCommand(sql, conn))
        {
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            conn.Open();
            return cmd.ExecuteScalar();
        }
    }

    public static void SetConfig(string name, string value)
    {
        // Deleting before inserting leaves exactly one row for the name, whether or not it
        // existed.
        Scalar("DELETE FROM GlobalConfig WHERE gc_attr_name = @p0", name);
        Scalar("INSERT INTO GlobalConfig (gc_attr_name, gc_attr_value) VALUES (@p0, @p1)", name, value);
    }

    /// <summary>A campaign as the campaign wizard leaves it: its row, target, send option and its three tables.</summary>
    public static int Campaign(Guid id, int type, string name, int status, int flag = 0)
    {
        // The status and flag arguments go into SendOption; the schedule and the outbound settings
        // are fixed.
        Scalar("INSERT INTO Campaign (c_id, c_type, c_name, c_name_desc, c_createtime) VALUES (@p0, @p1, @p2, @p3, GETDATE())", id, type, name, name + " 설명");
        Scalar("INSERT INTO CampaignTarget (c_id, ct_connstr, ct_query, ct_from_addr, ct_subject, ct_htmlbody, ct_trace, ct_trace_url, ct_test_toaddr) " +
            "VALUES (@p0, 'Data Source=(local);Initial Catalog=TabsMailer4', 'SELECT c_email FROM Contact', 'from@example.com', @p1, @p2, 1, 'http://trace.example/', 'test@example.com')",
            id, name + " 제목", "<p>본문</p><A HREF=\"http://a.example/\" Target=\"_blank\">링크</A>");
        Scalar("INSERT INTO SendOption (c_id, so_status, so_flag, so_schedule, so_helo_domain, so_max_send, so_retry_intv, so_out_server, so_out_port, so_out_authuser, so_out_authpwd) " +
            "VALUES (@p0, @p1, @p2, @p3, 'helo.example', 3, 10, 'relay.example', 25, 'user', 'pwd')", id, status, flag, new DateTime(2027, 1, 2, 3, 4, 0));
        // c_no is assigned by the database. It names the campaign's SendQueue_, SendLog_ and
        // MsgQueue_ tables and is returned to the caller for that reason.
        int no = (int)Scalar("SELECT c_no FROM Campaign WHERE c_id = @p0", id);
        Scalar(string.Format("CREATE TABLE SendQueue_{0} (sq_no int, sq_to nvarchar(256))", no));
        Scalar(string.Format("CREATE TABLE SendLog_{0} (sl_to nvarchar(256), sl_err_type int, sl_message nvarchar(max), sl_time datetime)", no));
        Scalar(string.Format("CREATE TABLE MsgQueue_{0} (mq_no int, mq_body nvarchar(max))", no));
        return no;
    }

    /// <summary>Drops the database on PostgreSQL itself, whoever is connected to it.</summary>
    public static void Drop()
    {
        // WITH (FORCE) ends other sessions first. Clearing the client pools keeps later
        // connections from reusing one that pointed at the dropped database.
        Psql("DROP DATABASE IF EXISTS tabsmailer4 WITH (FORCE)");
        SqlConnection.ClearAllPools();
    }

    public static void Psql(string sql)
    {
        // The statement is wrapped in double quotes on the command line, so it must not contain
        // any. Only the process's exit is awaited; its exit code is not checked.
        var info = new ProcessStartInfo("psql", "-h 127.0.0.1 -p 55432 -U postgres -d postgres -q -c \"" + sql + "\"") { UseShellExecute = false };
        using (Process p = Process.Start(info)) p.WaitForExit();
    }
}
