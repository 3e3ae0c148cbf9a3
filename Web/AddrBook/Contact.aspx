<%@ Page Language="C#" Inherits="AddrBook_Contact" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>연락처</title>
    <link rel="stylesheet" href="../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <telerik:RadCodeBlock ID="cb0" runat="server">
        <script type="text/javascript">
            function EditContact(contact) {
                radopen("ContactEdit.aspx?addrBook=<%= _addrBook %>&contact=" + contact, "ContactWindow");
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadCodeBlock ID="cb1" runat="server">
        <script type="text/javascript">
            function RebindContact() {
                $find("<%= RadAjaxManager.ClientID %>").ajaxRequest("RebindContact");
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadAjaxManager ID="RadAjaxManager" runat="server" OnAjaxRequest="RadAjaxManager_AjaxRequest" />
    <telerik:RadWindow ID="ContactWindow" runat="server" />
    <uc:HelpLinkButtonControl ID="HelpLinkButtonControl1" runat="server" />
    <uc:TitleControl ID="PageTitle" runat="server" Title="연락처" />
    이름: <asp:TextBox ID="FilterNameTextBox" runat="server" />
    전자 메일: <asp:TextBox ID="FilterEmailTextBox" runat="server" />
    페이지 크기: <asp:TextBox ID="PageSizeTextBox" runat="server" Columns="3" Text="20" />
    <asp:Button ID="ApplyButton" runat="server" Text="적용" OnClick="ApplyButton_Click" />
    <telerik:RadGrid ID="ContactGrid" runat="server" AllowPaging="true" AllowCustomPaging="true" PageSize="20"
        OnNeedDataSource="ContactGrid_NeedDataSource" OnDeleteCommand="ContactGrid_DeleteCommand">
        <MasterTableView DataKeyNames="c_id">
            <Columns>
                <telerik:GridTemplateColumn HeaderText="수정">
                    <ItemTemplate><%# GetContactEdit((int)Eval("c_id")) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="c_name" HeaderText="이름" />
                <telerik:GridBoundColumn DataField="c_email" HeaderText="전자 메일" />
                <telerik:GridBoundColumn DataField="c_subscribe" HeaderText="수신" />
                <telerik:GridButtonColumn CommandName="Delete" Text="삭제" ConfirmText="연락처를 삭제하시겠습니까?" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    </form>
</body>
</html>
