<%@ Control Language="C#" Inherits="Campaign_Control_Outbound" %>
<table>
    <tr><th>아웃바운드 릴레이</th><td><asp:CheckBox ID="OutboundCheckBox" runat="server" Text="사용함" /></td></tr>
    <tr><th>서버</th><td><asp:TextBox ID="ServerTextBox" runat="server" Columns="40" /></td></tr>
    <tr><th>포트</th><td><asp:TextBox ID="PortTextBox" runat="server" Columns="5" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="PortTextBox" ErrorMessage="포트를 입력하십시오." /></td></tr>
    <tr><th>인증 ID</th><td><asp:TextBox ID="AuthIdTextBox" runat="server" Columns="30" /></td></tr>
    <tr><th>암호</th><td><asp:TextBox ID="PasswordTextBox" runat="server" Columns="30" /></td></tr>
</table>
