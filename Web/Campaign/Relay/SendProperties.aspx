<%@ Page Language="C#" Inherits="Campaign_Relay_SendProperties" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>캠페인 속성</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager" runat="server" />
    <uc:HelpLinkButtonControl ID="HelpLinkButtonControl1" runat="server" />
    <uc:TitleControl ID="CampaignTitle" runat="server" Title="캠페인 정보" />
    <table>
        <tr><th>번호</th><td><asp:Label ID="CampaignNoLabel" runat="server" /></td></tr>
        <tr><th>이름</th><td><asp:Label ID="CampaignNameLabel" runat="server" /></td></tr>
        <tr><th>설명</th><td><asp:Label ID="CampaignDescLabel" runat="server" /></td></tr>
        <tr><th>ID</th><td><asp:Label ID="CampaignIDLabel" runat="server" /></td></tr>
        <tr><th>만든 시간</th><td><asp:Label ID="CreateTimeLabel" runat="server" /></td></tr>
        <tr><th>상태</th><td><asp:Label ID="StatusLabel" runat="server" />
            <asp:Button ID="ChangeStatusButton" runat="server" OnClick="ChangeStatusButton_Click" /></td></tr>
    </table>
    <uc:TitleControl ID="DatabaseTitle" runat="server" Title="데이터베이스" />
    <table>
        <tr><th>전체 사용량</th><td><asp:Label ID="DatabaseUsageLabel" runat="server" /></td></tr>
        <tr><th>발송 큐 사용량</th><td><asp:Label ID="SendQueueUsageLabel" runat="server" /></td></tr>
        <tr><th>로그 사용량</th><td><asp:Label ID="LogUsageLabel" runat="server" /></td></tr>
        <tr><th>발송 큐 길이</th><td>
            <asp:UpdatePanel ID="SendUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <asp:Timer ID="SendQTimer" runat="server" Interval="5000" Enabled="false" OnTick="SendQTimer_Tick" />
                <asp:Label ID="SendQueueSizeLabel" runat="server" />
            </ContentTemplate></asp:UpdatePanel></td></tr>
        <tr><th>로그 길이</th><td>
            <asp:UpdatePanel ID="SendUpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <asp:Timer ID="SendQTimer2" runat="server" Interval="5000" Enabled="false" OnTick="SendQTimer2_Tick" />
                <asp:Label ID="LogQueueSizeLabel" runat="server" />
            </ContentTemplate></asp:UpdatePanel></td></tr>
        <tr><th>삭제</th><td>
            <asp:Button ID="DeleteSendQueueButton" runat="server" Text="발송 큐 삭제" OnClick="DeleteSendQueueButton_Click" OnClientClick="return confirm('발송 큐를 모두 삭제하시겠습니까?');" />
            <asp:Button ID="DeleteLogButton" runat="server" Text="로그 삭제" OnClick="DeleteLogButton_Click" OnClientClick="return confirm('발송 로그를 모두 삭제하시겠습니까?');" />
        </td></tr>
    </table>
    <asp:Button ID="RefreshButton" runat="server" Text="새로 고침" OnClick="RefreshButton_Click" />
    <uc:TitleControl ID="EvtLogTitle" runat="server" Title="이벤트 로그" />
    <telerik:RadGrid ID="EventLogGrid" runat="server" AllowPaging="true" PageSize="20" OnNeedDataSource="EventLogGrid_NeedDataSource">
        <MasterTableView>
            <Columns>
                <telerik:GridTemplateColumn HeaderText="유형">
                    <ItemTemplate><%# GetEventType((int)Eval("el_type")) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="el_time" HeaderText="시간" />
                <telerik:GridBoundColumn DataField="el_message" HeaderText="내용" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    </form>
</body>
</html>
