<%@ Page Language="C#" Inherits="Campaign_Send_CampaignList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>발송 캠페인</title>
    <link rel="stylesheet" href="../../Style.css" />
    <script type="text/javascript">
        function MoveToCampaign(id) {
            location.href = "SendProperties.aspx?campaign=" + encodeURIComponent(id);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <uc:HelpLinkButtonControl ID="HelpLinkButtonControl1" runat="server" />
    <uc:TitleControl ID="PageTitle" runat="server" Title="발송 캠페인 목록" />
    <telerik:RadGrid ID="SendCampaign" runat="server" OnNeedDataSource="SendCampaign_NeedDataSource" OnItemDataBound="SendCampaign_ItemDataBound">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="c_no" HeaderText="번호" />
                <telerik:GridTemplateColumn HeaderText="캠페인">
                    <ItemTemplate><%# GetCampaignLink(Eval("c_id").ToString(), Eval("c_name") as string) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn HeaderText="상태">
                    <ItemTemplate><%# GetCampaignStatus((int)Eval("so_status")) %></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridTemplateColumn HeaderText="사용량">
                    <ItemTemplate><asp:Label ID="DatabaseUsageLabel" runat="server" /></ItemTemplate>
                </telerik:GridTemplateColumn>
                <telerik:GridBoundColumn DataField="c_createtime" HeaderText="만든 시간" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    </form>
</body>
</html>
