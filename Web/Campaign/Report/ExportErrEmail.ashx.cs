/*
 * Answers the export link with a CSV download of a campaign's failed sends. The rows are read
 * through Tmsp.SendLogSelectErrorAll and written one by one straight to the response.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using TABS.Mailer.StgBase;

/// <summary>
/// ErrorEmail.aspx의 내보내기 링크: 화면의 표와 같은 조건(cno, 릴레이 캠페인이면 begin~end, 끝 날짜 포함)의
/// 발송 실패 행을 CSV 파일로 내려준다.
/// </summary>
public class Campaign_Report_ExportErrEmail : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        int cno = int.Parse(request.QueryString["cno"]);
        SqlDateTime begin = SqlDateTime.Null, end = SqlDateTime.Null;
        // When begin is given, end must be given too, or DateTime.Parse(null) throws.
        if (request.QueryString["begin"] != null)
        {
            begin = DateTime.Parse(request.QueryString["begin"]);
            // Adding a day turns the end date into the following midnight, and the query keeps
            // sl_time < end, so every row on the end date itself is included.
            end = DateTime.Parse(request.QueryString["end"]).AddDays(+1);
        }

        // With top 1000, only the 1000 newest failures in the range are exported.
        DataSet ds = Tmsp.SendLogSelectErrorAll(new SqlConnection(GlobalConfig.ConnString), cno, 1000, begin, end);

        HttpResponse response = context.Response;
        response.ContentType = "text/csv";
        response.ContentEncoding = System.Text.Encoding.UTF8;
        response.AddHeader("Content-Disposition", string.Format("attachment; filename=ErrorEmail_{0}.csv", cno));
        response.Write("sl_to,sl_err_type,sl_message,sl_time\r\n");
        foreach (DataRow row in ds.Tables[0].Rows)
        {
            response.Write(string.Format("{0},{1},{2},{3}\r\n", Csv(row["sl_to"]), row["sl_err_type"], Csv(row["sl_message"]), row["sl_time"]));
        }
    }

    static string Csv(object value)
    {
        // The value is wrapped in quotes with inner quotes doubled, so a"b becomes "a""b", and
        // commas inside it stay in one field.
        return "\"" + Convert.ToString(value).Replace("\"", "\"\"") + "\"";
    }
}
