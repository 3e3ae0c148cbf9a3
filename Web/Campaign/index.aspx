<%@ Page Language="C#" Inherits="Campaign_Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TABS Mailer 4</title>
    <link rel="stylesheet" href="../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <uc:HelpLinkButtonControl ID="HelpLinkButtonControl1" runat="server" />
    <uc:TitleControl ID="TitleControl1" runat="server" Title="제품 정보" />
    <table>
        <tr><th>버전</th><td><asp:Label ID="VersionLabel" runat="server" /></td></tr>
        <tr><th>제품</th><td><asp:Label ID="TypeLabel" runat="server" Text="알 수 없음" /></td></tr>
        <tr><th>라이선스 키</th><td><asp:Label ID="LicKeyLabel" runat="server" /></td></tr>
        <tr><th>라이선스 상태</th><td><asp:Label ID="LicCheckLabel" runat="server" /></td></tr>
        <tr><th>서비스</th><td><asp:Label ID="ServiceLabel" runat="server" /></td></tr>
    </table>
    <div class="<%= _inputLicenseCssClass %>">
        라이선스 키 입력: <input type="text" name="LicenseKey" size="40" />
    </div>
    <uc:TitleControl ID="DatabaseTitle" runat="server" Title="데이터베이스" />
    <table>
        <tr><th>사용량</th><td><asp:Label ID="DatabaseUsageLabel" runat="server" /></td></tr>
        <tr><th>사용률</th><td><asp:Label ID="PercentageLabel" runat="server" /></td></tr>
    </table>
    <uc:TitleControl ID="EvtLogTitle" runat="server" Title="시스템 이벤트 로그" />
    <telerik:RadGrid ID="EventLogGrid" runat="server" AllowPaging="true" PageSize="20" OnNeedDataSource="EventLogGrid_NeedDataSource">
        <MasterTableView>
            <Columns>
                <telerik:GridTemplateColumn HeaderText="유형">
                    <ItemTemplate><%# GetEventType((int)Eval("sel_type")) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="sel_time" HeaderText="시간" />
                <telerik:GridBoundColumn DataField="sel_message" HeaderText="내용" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    </form>
</body>
</html>
