using System;
using System.Web.UI;

public partial class Control_TitleControl : System.Web.UI.UserControl
{
    /// <summary>
    /// 제목 표시줄에 보이는 글.
    /// </summary>
    public string Title { get; set; }
}
