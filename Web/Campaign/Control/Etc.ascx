<%@ Control Language="C#" Inherits="Campaign_Control_Etc" %>
<table>
    <tr><td><asp:CheckBox ID="DomainConnCheckBox" runat="server" Text="도메인별 연결 제한" /></td></tr>
    <tr><td><asp:CheckBox ID="DomainTimeoutCheckBox" runat="server" Text="도메인별 시간 제한" /></td></tr>
    <tr><td><asp:CheckBox ID="SaveSendLogCheckBox" runat="server" Text="발송 로그 저장" /></td></tr>
    <tr><td><asp:CheckBox ID="UseMultiSendCheckBox" runat="server" Text="다중 발송 사용" /></td></tr>
</table>
