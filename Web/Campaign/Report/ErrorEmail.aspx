<%@ Page Language="C#" Inherits="Campaign_Report_ErrorEmail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>발송 실패 메일</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <uc:TitleControl ID="PageTitle" runat="server" Title="발송 실패 메일" />
    <p>캠페인: <asp:Label ID="CampaignLabel" runat="server" /></p>
    <asp:Panel ID="FilterPanel" runat="server">
        기간: <telerik:RadDatePicker ID="BeginDatePicker" runat="server" /> ~ <telerik:RadDatePicker ID="EndDatePicker" runat="server" />
        <asp:CheckBox ID="NoRangeCheckBox" runat="server" Text="기간 없음" />
        <asp:Button ID="ApplyButton" runat="server" Text="적용" OnClick="ApplyButton_Click" />
    </asp:Panel>
    <p>
        <asp:HyperLink ID="ReportLink" runat="server" Text="발송 보고서" />
        <asp:HyperLink ID="ExportLink" runat="server" Text="내보내기" />
        <asp:LinkButton ID="DelFailedMailLink" runat="server" Text="실패 주소 삭제" OnClick="DelFailedMailLink_Click"
            OnClientClick="return confirm('발송에 실패한 주소를 수신 불가로 바꾸시겠습니까?');" />
    </p>
    <telerik:RadGrid ID="LogGrid" runat="server" AllowPaging="true" PageSize="50" OnNeedDataSource="LogGrid_NeedDataSource">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="sl_to" HeaderText="받는 사람" />
                <telerik:GridTemplateColumn HeaderText="오류 유형">
                    <ItemTemplate><%# GetErrorType((int)Eval("sl_err_type")) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="sl_message" HeaderText="내용" />
                <telerik:GridBoundColumn DataField="sl_time" HeaderText="시간" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    </form>
</body>
</html>
