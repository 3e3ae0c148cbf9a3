namespace ASP
{
    /// <summary>
    /// 웹 응용 프로그램의 HttpApplication. 페이지의 ApplicationInstance 속성이 이 형식으로 돌려준다.
    /// </summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}
