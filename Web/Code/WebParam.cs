using System;
using System.Web;

/// <summary>
/// 요청의 쿼리 문자열 값을 읽는다.
/// </summary>
public static class WebParam
{
    public static string GetStrParamValue(string name)
    {
        return HttpContext.Current.Request.QueryString[name] ?? "";
    }

    /// <summary>값이 없거나 Guid가 아니면 Guid.Empty</summary>
    public static Guid GetGuidParamValue(string name)
    {
        Guid value;
        return Guid.TryParse(GetStrParamValue(name), out value) ? value : Guid.Empty;
    }
}
