<%@ Control Language="C#" Inherits="Campaign_Control_Retry" %>
<table>
    <tr><th>최대 발송 횟수</th><td><asp:TextBox ID="MaxSendTextBox" runat="server" Columns="5" /></td></tr>
    <tr><th>재시도 간격(분)</th><td><asp:TextBox ID="RetryIntervalTextBox" runat="server" Columns="5" /></td></tr>
</table>
