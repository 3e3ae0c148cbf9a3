<%@ Control Language="C#" Inherits="Campaign_Control_CampaignConfig" %>
<table>
    <tr><th>이름</th><td><asp:TextBox ID="NameTextBox" runat="server" Columns="50" /></td></tr>
    <tr><th>설명</th><td><asp:TextBox ID="DescriptionTextBox" runat="server" TextMode="MultiLine" Columns="50" Rows="3" /></td></tr>
</table>
