/*
 * Shows a read-only summary of one campaign's stored targeting and message settings. On first
 * load, Page_Load reads the campaign row, the send options and the attachment rows through Tmsp
 * and writes them into labels, HTML-encoding the plain values. The message body is rendered as
 * markup instead, after ReplaceWords runs ReplaceLinkTarget on every opening anchor tag.
 * ReplaceLinkTarget lowercases each tag and strips its href attribute. Postbacks do not reload any
 * data.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

using TABS.Mailer.StgBase;

public class Campaign_Send_TargetingView : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Matches an opening anchor tag such as &lt;a href="x"&gt;, and \b keeps tags like
    /// &lt;abbr&gt; out; case is ignored because ReplaceWords adds IgnoreCase.
    /// </summary>
    protected const string RE_LINK = @"<\s*a\b[^>]*(/)?>";
    /// <summary>
    /// Signature of the callback that ReplaceWords uses to turn one matched string into its
    /// replacement.
    /// </summary>
    protected delegate string ReplaceDelegate(string text);

    /// <summary>
    /// Controls declared by the page markup; Page_Load fills the labels.
    /// </summary>
    protected ScriptManager MainScriptManager;
    protected Control_TitleControl PageTitle;
    protected Label ConnStrLabel;
    protected Label QueryLabel;
    protected Label MailFromLabel;
    protected Label SubjectLabel;
    protected Label HtmlBodyLabel;
    protected Label AttachLabel;
    protected Label UseTraceLabel;
    protected Label TraceURLLabel;
    protected Label ScheduleLabel;
    protected Label ScheduleTimeLabel;
    protected HtmlForm form1;

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    /// <summary>
    /// Campaign id read from the campaign request parameter on every load; SetSendOptionSchedule
    /// relies on it being set first.
    /// </summary>
    Guid _campaign;

    protected void Page_Load(object sender, EventArgs e)
    {
        _campaign = WebParam.GetGuidParamValue("campaign");

        if (!this.IsPostBack)
        {
            using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
            {
                // Expects at least one row for the campaign, and only the first row is used.
                DataSet targetDS = Tmsp.CampaignTargetSelectById(conn, _campaign);

                DataRow targetRow = targetDS.Tables[0].Rows[0];
                ConnStrLabel.Text = HttpUtility.HtmlEncode(targetRow["ct_connstr"] as string);
                QueryLabel.Text = HttpUtility.HtmlEncode(targetRow["ct_query"] as string);
                MailFromLabel.Text = HttpUtility.HtmlEncode(targetRow["ct_from_addr"] as string);
                SubjectLabel.Text = HttpUtility.HtmlEncode(targetRow["ct_subject"] as string);

                // Line breaks are removed from the body before anchors are rewritten; the result
                // is assigned unencoded, so it renders as HTML.
                string filteredHtml = (targetRow["ct_htmlbody"] as string).Replace("\r\n", "");
                filteredHtml = filteredHtml.Replace("\r", "");
                filteredHtml = filteredHtml.Replace("\n", "");
                HtmlBodyLabel.Text = ReplaceWords(filteredHtml, RE_LINK, ReplaceLinkTarget);

                UseTraceLabel.Text = (int)targetRow["ct_trace"] == 1 ? "사용함" : "사용 안함";
                // An empty trace URL shows a non-breaking space entity instead of empty text.
                TraceURLLabel.Text = (targetRow["ct_trace_url"] as string) != "" ? HttpUtility.HtmlEncode(targetRow["ct_trace_url"] as string) : "&nbsp;";

                // schedule
                Tmsp.SendOptionFlag flag;
                DateTime schedule;
                SetSendOptionSchedule(out flag, out schedule);
                // Schedule is a bit flag, so other option bits may be set alongside it.
                if ((flag & Tmsp.SendOptionFlag.Schedule) > 0)
                {
                    ScheduleLabel.Text = "예약 발송";
                    ScheduleTimeLabel.Text = schedule.ToString();
                }
                else
                {
                    ScheduleLabel.Text = "일반 발송";
                }

                // attachment
                string attachList = "없음";
                DataSet attachDS = Tmsp.CampaignAttachSelectById(conn, _campaign);
                if (attachDS.Tables[0].Rows.Count > 0)
                {
                    attachList = "";
                    for (int i = 0; i < attachDS.Tables[0].Rows.Count; i++)
                    {
                        DataRow row = attachDS.Tables[0].Rows[i];
                        // Lists encoded file names numbered from 1, e.g. two files give "1.
                        // a.txt<br />2. b.txt<br />".
                        attachList += string.Format("{0}. {1}<br />", i + 1, HttpUtility.HtmlEncode(row["ca_filename"] as string));
                    }
                }
                AttachLabel.Text = attachList;
            }
        }
    }

    private void SetSendOptionSchedule(out TABS.Mailer.StgBase.Tmsp.SendOptionFlag flag, out DateTime schedule)
    {
        // Opens its own connection, separate from the one held open in Page_Load.
        using (SqlConnection conn = new SqlConnection(GlobalConfig.ConnString))
        {
            DataSet optionDS = Tmsp.SendOptionSelectById(conn, _campaign);
            DataRow optionRow = optionDS.Tables[0].Rows[0];
            flag = (TABS.Mailer.StgBase.Tmsp.SendOptionFlag)optionRow["so_flag"];
            schedule = (DateTime)optionRow["so_schedule"];
        }
    }

    /// <summary>
    /// 텍스트에서 정규표현식과 일치하는 모든 단어를 delegate function 결과로 변환한다.
    /// </summary>
    protected string ReplaceWords(string text, string pattern, ReplaceDelegate replace)
    {
        Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
        Match m = r.Match(text);
        while (m.Success)
        {
            string replaceText = replace(m.Value);
            // Replace swaps every occurrence of the same tag text at once, so duplicate anchors
            // are rewritten in one step.
            text = text.Replace(m.Value, replaceText);

            // Searching resumes one character past the match start in the edited text, so the
            // rewritten tag at that position is not matched again.
            m = r.Match(text, m.Index + 1);
        }
        return text;
    }

    /// <summary>
    /// HTML내부의 anchor 텍스트를 소문자로 바꾸고 href 속성을 제거한다.
    /// </summary>
    protected string ReplaceLinkTarget(string text)
    {
        // The whole tag is lowercased, attribute values included, e.g. <A HREF="Page.htm"
        // Target="_blank"> becomes <a  target="_blank">.
        string lowerText = text.ToLower();
        string pattern = "href\\s*=\\s*(?:\"(?<1>[^\"]*)\"|(?<1>\\S+))";

        // Matches come from the lowercased tag as it stood before the loop, while removal edits
        // lowerText; each match removes every identical href text.
        for (Match m = Regex.Match(lowerText, pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase); m.Success; m = m.NextMatch())
        {
            lowerText = lowerText.Replace(m.Value, "");
        }
        return lowerText;
    }
}
