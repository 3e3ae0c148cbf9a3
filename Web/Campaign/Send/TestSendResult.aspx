<%@ Page Language="C#" Inherits="Campaign_Send_TestSendResult" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>테스트 발송</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <telerik:RadCodeBlock ID="cb1" runat="server">
        <script type="text/javascript">
            function DomainConnToolBar_ButtonClicked(sender, args) {
                if (args.get_item().get_value() == "TestSend")
                    $find("<%= RadAjaxManager.ClientID %>").ajaxRequest("RequestTestSend|" + document.getElementById("TestAddress").value);
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadAjaxManager ID="RadAjaxManager" runat="server" OnAjaxRequest="RadAjaxManager_AjaxRequest" />
    받는 사람: <input type="text" id="TestAddress" name="TestAddress" size="40" />
    <telerik:RadToolBar ID="DomainConnToolBar" runat="server" OnClientButtonClicked="DomainConnToolBar_ButtonClicked">
        <Items>
            <telerik:RadToolBarButton Text="테스트 발송" Value="TestSend" />
        </Items>
    </telerik:RadToolBar>
    <asp:Label ID="AlertMsgLabel" runat="server" />
    <telerik:RadGrid ID="CampaignTestResultGrid" runat="server">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="ctl_to" HeaderText="받는 사람" />
                <telerik:GridTemplateColumn HeaderText="오류 유형">
                    <ItemTemplate><%# GetErrorTypeLog((int)Eval("ctl_err_type")) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="ctl_message" HeaderText="내용" />
                <telerik:GridBoundColumn DataField="ctl_time" HeaderText="시간" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    </form>
</body>
</html>
