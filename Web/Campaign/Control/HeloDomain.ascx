<%@ Control Language="C#" Inherits="Campaign_Control_HeloDomain" %>
<table>
    <tr><th>HELO 도메인</th><td><asp:TextBox ID="DNSNameTextBox" runat="server" Columns="40" /></td></tr>
    <tr><th>전역 호스트 이름</th><td><asp:TextBox ID="GlobalHostNameTextBox" runat="server" Columns="40" /></td></tr>
</table>
