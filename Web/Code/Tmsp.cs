/*
 * Gathers every database call of the mailer pages as static methods over a connection the caller
 * supplies, and keeps no state between calls. Reads go through Select or Fill and return DataSets,
 * while writes go through Execute or a direct SqlCommand. Stored procedures get their parameters
 * from P. The per-campaign tables and the contact page are queried with SQL text built here. The
 * connection's lifetime stays with the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using TABS.Mailer.TmspBase;

namespace TABS.Mailer.StgBase
{
    /// <summary>
    /// 메일러 데이터베이스 접근 계층. 조회는 SqlDataAdapter로 DataSet을 채우므로 닫힌 연결에서도 동작하고,
    /// 변경은 주어진 연결과 트랜잭션에서 실행된다. 고정 테이블은 Schema\Sp.sql의 저장 프로시저를 부르고,
    /// 캠페인별 테이블(SendQueue_N, SendLog_N, MsgQueue_N)은 캠페인 번호로 이름을 만든다.
    /// </summary>
    public class Tmsp
    {
        public enum CampaignType { Send = 1, Relay = 2, SecureMail = 3 }
        public enum SendSvcStatus { Waiting = 1, Sending = 2, Stop = 4, Complete = 8 }
        public enum SendOptionStatus { WaitingSend = 1 }
        public enum RelaySvcStatus { Running = 2, Stopped = 4 }
        /// <summary>
        /// These are bit values combined into so_flag, so DomainConn plus SaveSendLog is 4 + 16 =
        /// 20. SendOptionUpdateSetFlag and SendOptionUpdateUnSetFlag pass such a mask to their
        /// procedures.
        /// </summary>
        [Flags]
        public enum SendOptionFlag { Schedule = 1, Relay = 2, DomainConn = 4, DomainTimeout = 8, SaveSendLog = 16, UseMultiSend = 32 }
        public enum EventLogType { Information = 1, Warning = 2, Error = 3 }
        public enum SmtpsErrType { None = 0, Dns = 1, Tcp = 2, Smtp = 3, System = 4 }

        #region 공통

        /// <summary>
        /// A null value becomes DBNull.Value, because SqlClient does not send a parameter whose
        /// Value is null. With this, a null name or address is stored as SQL NULL instead of
        /// leaving the procedure parameter missing.
        /// </summary>
        static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// Attaches the connection to the command and fills the given DataSet, or a new one, under
        /// the given table name. Passing the same DataSet with new names, as SpaceUsed(conn, cno)
        /// does, gathers several results in one set. A batch that returns several result sets
        /// yields the tables Table, Table1 and so on.
        /// </summary>
        static DataSet Fill(SqlConnection conn, SqlCommand cmd, DataSet ds = null, string table = "Table")
        {
            cmd.Connection = conn;
            ds = ds ?? new DataSet();
            new SqlDataAdapter(cmd).Fill(ds, table);
            return ds;
        }

        static DataSet Select(SqlConnection conn, string procedure, params SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(procedure) { CommandType = CommandType.StoredProcedure };
            cmd.Parameters.AddRange(parameters);
            return Fill(conn, cmd);
        }

        /// <summary>
        /// Unlike Select, this needs the connection already open, because ExecuteNonQuery does not
        /// open it. trans must be the connection's pending transaction, or null when there is none.
        /// The row count is returned, but every caller here drops it.
        /// </summary>
        static int Execute(SqlConnection conn, SqlTransaction trans, string procedure, params SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(procedure, conn, trans) { CommandType = CommandType.StoredProcedure };
            cmd.Parameters.AddRange(parameters);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads the number in front of a size text such as "1234 KB": the part before "KB" is
        /// "1234 ", which long.Parse accepts with its trailing space, giving 1234. A text without
        /// "KB" makes IndexOf return -1, and Substring then throws.
        /// </summary>
        static long KB(object text)
        {
            string s = (string)text;
            return long.Parse(s.Substring(0, s.IndexOf("KB")));
        }

        #endregion

        #region 환경 설정, 사용자, 시스템 로그

        public static DataSet GlobalConfigSelectAll(SqlConnection conn)
        {
            return Select(conn, "GlobalConfigSelectAll");
        }

        public static string SmtpConfigGetValue(SqlConnection conn, string name, out string value)
        {
            DataTable dt = Select(conn, "SmtpConfigGetValue", P("@sc_attr_name", name)).Tables[0];
            // The value comes back both through the out parameter and as the return value. With no
            // matching row both are null, and a database NULL also gives null through the as cast.
            value = dt.Rows.Count > 0 ? dt.Rows[0]["sc_attr_value"] as string : null;
            return value;
        }

        public static void SmtpConfigValueUpdate(SqlConnection conn, SqlTransaction trans, string name, string value)
        {
            Execute(conn, trans, "SmtpConfigValueUpdate", P("@sc_attr_name", name), P("@sc_attr_value", value));
        }

        public static DataSet LoginUserSelectByName(SqlConnection conn, string name)
        {
            return Select(conn, "LoginUserSelectByName", P("@lu_name", name));
        }

        public static DataSet SystemEventLogSelectAll(SqlConnection conn)
        {
            return Select(conn, "SystemEventLogSelectAll");
        }

        /// <summary>데이터베이스 전체의 예약 공간(KB)</summary>
        public static int SpaceUsed(SqlConnection conn)
        {
            // Called without an object name, sp_spaceused returns two result sets, and the
            // database-wide reserved total is in the last one.
            DataSet ds = Select(conn, "sp_spaceused");
            return (int)KB(ds.Tables[ds.Tables.Count - 1].Rows[0]["reserved"]);
        }

        /// <summary>캠페인의 SendQueue_N, SendLog_N, MsgQueue_N 순서로 sp_spaceused 결과를 담는다.</summary>
        public static DataSet SpaceUsed(SqlConnection conn, int cno)
        {
            DataSet ds = new DataSet();
            // Each name is the prefix plus the campaign number, so campaign 7 reads SendQueue_7,
            // SendLog_7 and MsgQueue_7, each into a DataSet table of that same name. If one of
            // these tables does not exist, sp_spaceused raises an error and the whole call throws.
            foreach (string table in new[] { "SendQueue_", "SendLog_", "MsgQueue_" })
            {
                SqlCommand cmd = new SqlCommand("sp_spaceused") { CommandType = CommandType.StoredProcedure };
                cmd.Parameters.Add(P("@objname", table + cno));
                Fill(conn, cmd, ds, table + cno);
            }
            return ds;
        }

        #endregion

        #region 캠페인

        public static DataSet CampaignSelectByType2(SqlConnection conn, int type)
        {
            return Select(conn, "CampaignSelectByType2", P("@c_type", type));
        }

        public static DataSet CampaignSelectById(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "CampaignSelectById", P("@c_id", campaign));
        }

        public static void CampaignUpdate(SqlConnection conn, SqlTransaction trans, Guid campaign, string name, string desc)
        {
            Execute(conn, trans, "CampaignUpdate", P("@c_id", campaign), P("@c_name", name), P("@c_name_desc", desc));
        }

        public static DataSet CampaignTargetSelectById(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "CampaignTargetSelectById", P("@c_id", campaign));
        }

        public static void CampaignTargetSendUpdate(SqlConnection conn, SqlTransaction trans, Guid campaign, int trace, string traceUrl, string testToAddr)
        {
            Execute(conn, trans, "CampaignTargetSendUpdate", P("@c_id", campaign), P("@ct_trace", trace), P("@ct_trace_url", traceUrl), P("@ct_test_toaddr", testToAddr));
        }

        public static void CampaignTargetFinalHtmlBodyUpdate(SqlConnection conn, SqlTransaction trans, Guid campaign, string body)
        {
            Execute(conn, trans, "CampaignTargetFinalHtmlBodyUpdate", P("@c_id", campaign), P("@ct_final_htmlbody", body));
        }

        public static void CampaignTargetUpdateTestToAddr(SqlConnection conn, SqlTransaction trans, Guid campaign, string email)
        {
            Execute(conn, trans, "CampaignTargetUpdateTestToAddr", P("@c_id", campaign), P("@ct_test_toaddr", email));
        }

        public static DataSet CampaignLinkSelectByCid(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "CampaignLinkSelectByCid", P("@c_id", campaign));
        }

        public static DataSet CampaignAttachSelectById(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "CampaignAttachSelectById", P("@c_id", campaign));
        }

        public static void CampaignTestLogDelete(SqlConnection conn, SqlTransaction trans, Guid campaign)
        {
            Execute(conn, trans, "CampaignTestLogDelete", P("@c_id", campaign));
        }

        public static DataSet CampaignTestLogSelectById(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "CampaignTestLogSelectById", P("@c_id", campaign));
        }

        public static DataSet EventLogSelectById(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "EventLogSelectById", P("@c_id", campaign));
        }

        #endregion

        #region 발송 옵션

        public static DataSet SendOptionSelectById(SqlConnection conn, Guid campaign)
        {
            return Select(conn, "SendOptionSelectById", P("@c_id", campaign));
        }

        public static void SendOptionUpdateStatus(SqlConnection conn, SqlTransaction trans, Guid campaign, int status)
        {
            Execute(conn, trans, "SendOptionUpdateStatus", P("@c_id", campaign), P("@so_status", status));
        }

        public static void SendOptionUpdate(SqlConnection conn, SqlTransaction trans, Guid campaign, int maxSend, int retryInterval, int flag,
            string heloDomain, string server, int port, string authUser, string authPassword)
        {
            Execute(conn, trans, "SendOptionUpdate", P("@c_id", campaign), P("@so_max_send", maxSend), P("@so_retry_intv", retryInterval),
                P("@so_flag", flag), P("@so_helo_domain", heloDomain), P("@so_out_server", server), P("@so_out_port", port),
                P("@so_out_authuser", authUser), P("@so_out_authpwd", authPassword));
        }

        public static void SendOptionUpdateSetFlag(SqlConnection conn, SqlTransaction trans, Guid campaign, int flag)
        {
            Execute(conn, trans, "SendOptionUpdateSetFlag", P("@c_id", campaign), P("@so_flag", flag));
        }

        public static void SendOptionUpdateUnSetFlag(SqlConnection conn, SqlTransaction trans, Guid campaign, int flag)
        {
            Execute(conn, trans, "SendOptionUpdateUnSetFlag", P("@c_id", campaign), P("@so_flag", flag));
        }

        public static void SendOptionUpdateSchedule(SqlConnection conn, SqlTransaction trans, Guid campaign, DateTime schedule)
        {
            Execute(conn, trans, "SendOptionUpdateSchedule", P("@c_id", campaign), P("@so_schedule", schedule));
        }

        #endregion

        #region 캠페인별 큐와 로그

        public static DataSet SendQueueLength(SqlConnection conn, int cno)
        {
            // The table name is formatted from an int, so only digits and a minus sign can reach
            // the SQL. The one-row result has the column sq_size.
            return Fill(conn, new SqlCommand(string.Format("SELECT CAST(COUNT(*) AS int) AS sq_size FROM SendQueue_{0}", cno)));
        }

        public static void SendQueueDeleteAll(SqlConnection conn, int cno)
        {
            // This runs without a transaction, so the connection must be open and have no pending
            // transaction, or SqlCommand throws. Every row of the campaign's queue is removed.
            new SqlCommand(string.Format("DELETE FROM SendQueue_{0}", cno), conn).ExecuteNonQuery();
        }

        public static void SendLogDeleteAll(SqlConnection conn, int cno)
        {
            new SqlCommand(string.Format("DELETE FROM SendLog_{0}", cno), conn).ExecuteNonQuery();
        }

        public static void SendLogGetTotalCount(SqlConnection conn, SqlTransaction trans, int cno, out SqlInt32 total)
        {
            // Transaction is set because a connection with a pending transaction rejects a command
            // that lacks it; Fill then supplies the connection. For an empty log, the count row
            // gives a total of 0.
            SqlCommand cmd = new SqlCommand(string.Format("SELECT CAST(COUNT(*) AS int) AS total FROM SendLog_{0}", cno)) { Transaction = trans };
            DataTable dt = Fill(conn, cmd).Tables[0];
            total = dt.Rows.Count > 0 ? new SqlInt32((int)dt.Rows[0]["total"]) : SqlInt32.Null;
        }

        /// <summary>
        /// 발송에 실패한 로그(오류 유형이 None이 아닌 행)를 최근 순으로 반환한다. top이 0이면 전부,
        /// begin/end가 Null이면 그 쪽 범위를 열어 둔다(begin 이상, end 미만).
        /// </summary>
        public static DataSet SendLogSelectErrorAll(SqlConnection conn, int cno, int top, SqlDateTime begin, SqlDateTime end)
        {
            // Rows are filtered by error type and date first and then numbered newest first, so
            // top counts only rows in range. With top 1000 and 1500 matching failures, rn 1 to
            // 1000 are kept, which are the 1000 newest, in newest-first order.
            SqlCommand cmd = new SqlCommand(string.Format(
                "SELECT sl_to, sl_err_type, sl_message, sl_time FROM (SELECT sl_to, sl_err_type, sl_message, sl_time, " +
                "ROW_NUMBER() OVER (ORDER BY sl_time DESC) AS rn FROM SendLog_{0} WHERE sl_err_type <> 0 " +
                "AND (@begin IS NULL OR sl_time >= @begin) AND (@end IS NULL OR sl_time < @end)) AS t " +
                "WHERE @top = 0 OR rn <= @top ORDER BY rn", cno));
            // SqlDateTime.Null is sent as SQL NULL, so the @begin IS NULL test passes and that
            // side of the range stays open; the same holds for @end.
            cmd.Parameters.Add("@begin", SqlDbType.DateTime).Value = begin;
            cmd.Parameters.Add("@end", SqlDbType.DateTime).Value = end;
            cmd.Parameters.Add("@top", SqlDbType.Int).Value = top;
            return Fill(conn, cmd);
        }

        #endregion

        #region 주소록

        /// <summary>
        /// 주소록의 연락처 한 페이지. filter는 페이지가 만든 조건("... AND"로 끝난다)으로 주소록 조건 앞에 붙는다.
        /// 첫 테이블은 전체 개수, 둘째 테이블은 페이지의 행이다.
        /// </summary>
        public static DataSet ContactSelectPage(SqlConnection conn, Guid addrBook, int pageIndex, int pageSize, string filter)
        {
            // filter is pasted as text into both statements, so it must be empty or end with AND.
            // An empty filter gives "WHERE  ab_id = @ab_id".
            string where = string.Format("WHERE {0} ab_id = @ab_id", filter);
            SqlCommand cmd = new SqlCommand(
                "SELECT CAST(COUNT(*) AS int) AS total FROM Contact " + where + "; " +
                "SELECT c_id, c_name, c_email, c_subscribe, c_usrcol01, c_usrcol02, c_usrcol03, c_usrcol04, c_usrcol05 FROM (" +
                "SELECT *, ROW_NUMBER() OVER (ORDER BY c_id) AS rn FROM Contact " + where + ") AS t " +
                "WHERE rn > @first AND rn <= @last ORDER BY rn");
            cmd.Parameters.Add(P("@ab_id", addrBook));
            // pageIndex counts from 0, and the window is rn > first and rn <= last. Page 2 with
            // size 20 gives first 40 and last 60, so rows 41 to 60 come back, ordered by c_id.
            cmd.Parameters.Add(P("@first", pageIndex * pageSize));
            cmd.Parameters.Add(P("@last", (pageIndex + 1) * pageSize));
            // Both statements run in one command, so the DataSet gets Table holding the total and
            // Table1 holding the page rows.
            return Fill(conn, cmd);
        }

        public static void ContactInsert(SqlConnection conn, SqlTransaction trans, Guid addrBook, string name, string email, int subscribe,
            string usrcol01, string usrcol02, string usrcol03, string usrcol04, string usrcol05)
        {
            Execute(conn, trans, "ContactInsert", P("@ab_id", addrBook), P("@c_name", name), P("@c_email", email), P("@c_subscribe", subscribe),
                P("@c_usrcol01", usrcol01), P("@c_usrcol02", usrcol02), P("@c_usrcol03", usrcol03), P("@c_usrcol04", usrcol04), P("@c_usrcol05", usrcol05));
        }

        public static void ContactDelete(SqlConnection conn, SqlTransaction trans, Guid addrBook, int contact)
        {
            Execute(conn, trans, "ContactDelete", P("@ab_id", addrBook), P("@c_id", contact));
        }

        public static void ContactSubscribeUpdate(SqlConnection conn, SqlTransaction trans, string email, SubscriptionStatus status)
        {
            // Matches contacts by e-mail address across all address books, and sends the status as
            // its integer value.
            Execute(conn, trans, "ContactSubscribeUpdate", P("@c_email", email), P("@c_subscribe", (int)status));
        }

        #endregion
    }
}

namespace TABS.Mailer.TmspBase
{
    /// <summary>연락처의 수신 상태(c_subscribe)</summary>
    public enum SubscriptionStatus { Undeliver1 = 2 }
}
