using System;
using System.Text.RegularExpressions;

/// <summary>
/// 화면 표시와 입력 검사에 쓰는 도구.
/// </summary>
public static class WebUtils
{
    /// <summary>KB 단위의 크기를 KB, MB, GB 중 알맞은 단위로 표시한다. 예: 1536 → "1.50 MB"</summary>
    public static string GetFormattedSize(long kb)
    {
        if (kb < 1024)
            return string.Format("{0} KB", kb);
        if (kb < 1024 * 1024)
            return string.Format("{0:0.00} MB", kb / 1024.0);
        return string.Format("{0:0.00} GB", kb / (1024.0 * 1024.0));
    }

    /// <summary>전자 메일 주소 형식인지 검사한다.</summary>
    public static bool ValidationEmail(string email)
    {
        return email != null && Regex.IsMatch(email, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
    }
}
