using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>A browser's part for the tests: gets pages of the running site and posts their forms back.</summary>
class Site
{
    public const string Root = "http://127.0.0.1:8080/";
    readonly CookieContainer cookies = new CookieContainer();
    public string Html, Url;

    public string Get(string path)
    {
        return Send(Root + path, null, null);
    }

    /// <summary>Posts the form back as __doPostBack(target, argument) does, with the fields' current
    /// values changed by the given name/value pairs (a null value leaves the field out).</summary>
    public string PostBack(string target, string argument, params string[] changes)
    {
        var fields = Fields();
        fields["__EVENTTARGET"] = target;
        fields["__EVENTARGUMENT"] = argument;
        return Post(fields, changes);
    }

    /// <summary>Clicks a submit button.</summary>
    public string Click(string button, params string[] changes)
    {
        var fields = Fields();
        fields[button] = "x";
        return Post(fields, changes);
    }

    /// <summary>Posts a timer's tick as the browser's ScriptManager does, as an async postback of the
    /// timer's panel, and returns the partial answer; the page and its fields stay as they were.</summary>
    public string Tick(string scriptManager, string panel, string timer)
    {
        string page = Html;
        var fields = Fields();
        fields[scriptManager] = panel + "|" + timer;
        fields["__EVENTTARGET"] = timer;
        fields["__EVENTARGUMENT"] = "";
        fields["__ASYNCPOST"] = "true";
        delta = true;
        try { return Post(fields, new string[0]); }
        finally { delta = false; Html = page; }
    }

    bool delta;

    /// <summary>Posts the form back as multipart form data, with a file in the given file field.</summary>
    public string PostFile(string target, string argument, string fileField, string fileName, byte[] file)
    {
        var fields = Fields();
        fields["__EVENTTARGET"] = target;
        fields["__EVENTARGUMENT"] = argument;
        string boundary = "----" + Guid.NewGuid().ToString("N");
        var body = new MemoryStream();
        Action<string> write = text => { byte[] b = Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); };
        foreach (var f in fields)
            write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, f.Key, f.Value));
        write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: text/csv\r\n\r\n", boundary, fileField, fileName));
        body.Write(file, 0, file.Length);
        write(string.Format("\r\n--{0}--\r\n", boundary));
        string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        return Send(new Uri(new Uri(Url), action).ToString(), "multipart/form-data; boundary=" + boundary, body.ToArray());
    }

    string Post(Dictionary<string, string> fields, string[] changes)
    {
        for (int i = 0; i < changes.Length; i += 2)
            if (changes[i + 1] == null) fields.Remove(changes[i]); else fields[changes[i]] = changes[i + 1];
        var body = new StringBuilder();
        foreach (var f in fields) body.AppendFormat("{0}={1}&", HttpUtility.UrlEncode(f.Key), HttpUtility.UrlEncode(f.Value));
        string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        return Send(new Uri(new Uri(Url), action).ToString(), "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body.ToString()));
    }

    public string Send(string url, string contentType, byte[] body)
    {
        var req = (HttpWebRequest)WebRequest.Create(url);
        req.CookieContainer = cookies;
        req.Timeout = 120000;
        if (delta) req.Headers["X-MicrosoftAjax"] = "Delta=true";
        if (body != null)
        {
            req.Method = "POST";
            req.ContentType = contentType;
            using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
        }
        HttpWebResponse resp;
        try { resp = (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
        using (resp)
        using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
        {
            Url = resp.ResponseUri.ToString();
            Html = reader.ReadToEnd();
            if ((int)resp.StatusCode >= 500) throw new Exception(url + ": " + (int)resp.StatusCode + "\n" + Html);
            return Html;
        }
    }

    /// <summary>The form's fields as a browser would post them.</summary>
    public Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
        {
            string name = Attr(m.Value, "name"), type = Attr(m.Value, "type") ?? "text";
            if (name == null || type == "submit" || type == "file" || (type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
            fields[name] = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
        return fields;
    }

    static string Attr(string tag, string name)
    {
        Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>The table row that holds the text, in the page or in the given answer.</summary>
    public string Row(string text, string html = null)
    {
        return Regex.Match(html ?? Html, "<tr>(?:(?!</tr>).)*" + Regex.Escape(text) + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
    }
}

/// <summary>The mail-service stand-in that run.sh starts: what it was told, and stopping and starting it.</summary>
static class Mailer
{
    const string Log = "/tmp/tabsmailer-mailer.log";

    public static string Commands()
    {
        using (var s = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            return new StreamReader(s).ReadToEnd();
    }

    public static void Stop()
    {
        Process.Start("pkill", "-f MailerService.dll").WaitForExit();
        while (Answers()) System.Threading.Thread.Sleep(100);
    }

    public static void Start()
    {
        string dll = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../stubs/MailerService/bin/MailerService.dll"));
        Process.Start("bash", "-c 'setsid dotnet " + dll + " >>" + Log + " 2>&1 </dev/null &'").WaitForExit();
        for (int i = 0; i < 100 && !Answers(); i++) System.Threading.Thread.Sleep(100);
    }

    static bool Answers()
    {
        try { using (new TcpClient("127.0.0.1", 14331)) return true; }
        catch (SocketException) { return false; }
    }
}
