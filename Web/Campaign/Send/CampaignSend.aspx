<%@ Page Language="C#" Inherits="Campaign_Send_CampaignSend" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>캠페인 발송</title>
    <link rel="stylesheet" href="../../Style.css" />
    <script type="text/javascript">
        function PrevButtonClientClick() {
            return confirm("현재 설정을 저장하고 이전 단계로 이동하시겠습니까?");
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <telerik:RadTabStrip ID="TargetingTabStrip" runat="server">
        <Tabs>
            <telerik:RadTab Text="데이터 원본" />
            <telerik:RadTab Text="메일 메시지" />
            <telerik:RadTab Text="메일 본문" />
            <telerik:RadTab Text="링크 추적" />
            <telerik:RadTab Text="보안 메일" Visible="false" />
            <telerik:RadTab Text="발송" Selected="true" />
        </Tabs>
    </telerik:RadTabStrip>
    <table>
        <tr><th>링크 추적</th><td><asp:CheckBox ID="UseTraceCheckBox" runat="server" Text="사용함" /></td></tr>
        <tr><th>추적 URL</th><td><asp:TextBox ID="TraceURLTextBox" runat="server" Columns="60" /></td></tr>
        <tr><th>테스트 받는 사람</th><td><asp:TextBox ID="TestToAddrTextBox" runat="server" Columns="40" /></td></tr>
        <tr><th>발송 방법</th><td>
            <asp:RadioButton ID="SendType1Radio" runat="server" GroupName="SendType" Text="일반 발송" />
            <asp:RadioButton ID="SendType2Radio" runat="server" GroupName="SendType" Text="예약 발송" />
            <telerik:RadDateTimePicker ID="ScheduleDateTimePicker" runat="server" /></td></tr>
    </table>
    <asp:Button ID="PrevButton" runat="server" Text="이전" OnClick="PrevButton_Click" />
    <asp:Button ID="SaveButton" runat="server" Text="저장" OnClick="SaveButton_Click" />
    <asp:Button ID="SendButton" runat="server" Text="발송" OnClick="SendButton_Click" OnClientClick="return confirm('캠페인을 발송하시겠습니까?');" />
    </form>
</body>
</html>
