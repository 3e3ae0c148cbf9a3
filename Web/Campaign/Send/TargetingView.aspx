<%@ Page Language="C#" Inherits="Campaign_Send_TargetingView" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>타게팅 보기</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <uc:TitleControl ID="PageTitle" runat="server" Title="타게팅 보기" />
    <table>
        <tr><th>연결 문자열</th><td><asp:Label ID="ConnStrLabel" runat="server" /></td></tr>
        <tr><th>쿼리</th><td><asp:Label ID="QueryLabel" runat="server" /></td></tr>
        <tr><th>보내는 사람</th><td><asp:Label ID="MailFromLabel" runat="server" /></td></tr>
        <tr><th>제목</th><td><asp:Label ID="SubjectLabel" runat="server" /></td></tr>
        <tr><th>본문</th><td><asp:Label ID="HtmlBodyLabel" runat="server" /></td></tr>
        <tr><th>첨부 파일</th><td><asp:Label ID="AttachLabel" runat="server" /></td></tr>
        <tr><th>추적</th><td><asp:Label ID="UseTraceLabel" runat="server" /></td></tr>
        <tr><th>추적 URL</th><td><asp:Label ID="TraceURLLabel" runat="server" /></td></tr>
        <tr><th>발송 방법</th><td><asp:Label ID="ScheduleLabel" runat="server" /> <asp:Label ID="ScheduleTimeLabel" runat="server" /></td></tr>
    </table>
    </form>
</body>
</html>
