using System;
using System.Configuration;
using System.IO;
using System.Web;

/// <summary>
/// web.config의 appSettings에서 읽는 전역 설정. 상대 경로는 웹 루트를 기준으로 한다.
/// </summary>
public static class GlobalConfig
{
    public static string ConnString
    {
        get { return ConfigurationManager.AppSettings["ConnString"]; }
    }

    /// <summary>업로드 파일을 두는 폴더</summary>
    public static string WebTemp
    {
        get { return GetPath("WebTemp"); }
    }

    /// <summary>미디어 루트 폴더(아래에 Image 폴더가 있다)</summary>
    public static string MediaFolder
    {
        get { return GetPath("MediaFolder"); }
    }

    /// <summary>메일 발송 서비스의 호스트</summary>
    public static string ServiceHost
    {
        get { return ConfigurationManager.AppSettings["ServiceHost"]; }
    }

    /// <summary>메일 발송 서비스의 포트</summary>
    public static int ServicePort
    {
        get { return int.Parse(ConfigurationManager.AppSettings["ServicePort"]); }
    }

    static string GetPath(string key)
    {
        string path = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings[key]);
        return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
    }
}
