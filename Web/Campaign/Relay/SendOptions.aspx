<%@ Page Language="C#" Inherits="Campaign_Relay_SendOptions" %>
<%@ Register Src="~/Campaign/Control/CampaignConfig.ascx" TagName="CampaignConfig" TagPrefix="uc" %>
<%@ Register Src="~/Campaign/Control/HeloDomain.ascx" TagName="HeloDomain" TagPrefix="uc" %>
<%@ Register Src="~/Campaign/Control/Retry.ascx" TagName="Retry" TagPrefix="uc" %>
<%@ Register Src="~/Campaign/Control/Outbound.ascx" TagName="Outbound" TagPrefix="uc" %>
<%@ Register Src="~/Campaign/Control/Etc.ascx" TagName="Etc" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>발송 옵션</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <uc:HelpLinkButtonControl ID="HelpLinkButtonControl1" runat="server" />
    <uc:TitleControl ID="PageTitle" runat="server" Title="발송 옵션" />
    <telerik:RadTabStrip ID="SendOptionTabStrip" runat="server" MultiPageID="SendOptionMultiPage">
        <Tabs>
            <telerik:RadTab Text="캠페인" Selected="true" />
            <telerik:RadTab Text="HELO 도메인" />
            <telerik:RadTab Text="재시도" />
            <telerik:RadTab Text="아웃바운드" />
            <telerik:RadTab Text="기타" />
        </Tabs>
    </telerik:RadTabStrip>
    <telerik:RadMultiPage ID="SendOptionMultiPage" runat="server" SelectedIndex="0">
        <telerik:RadPageView ID="RadPageView1" runat="server"><uc:CampaignConfig ID="CampaignConfigPage" runat="server" /></telerik:RadPageView>
        <telerik:RadPageView ID="RadPageView2" runat="server"><uc:HeloDomain ID="HeloDomainPage" runat="server" /></telerik:RadPageView>
        <telerik:RadPageView ID="RadPageView3" runat="server"><uc:Retry ID="RetryPage" runat="server" /></telerik:RadPageView>
        <telerik:RadPageView ID="RadPageView4" runat="server"><uc:Outbound ID="OutboundPage" runat="server" /></telerik:RadPageView>
        <telerik:RadPageView ID="RadPageView5" runat="server"><uc:Etc ID="EtcPage" runat="server" /></telerik:RadPageView>
    </telerik:RadMultiPage>
    <asp:Button ID="ApplyButton" runat="server" Text="적용" OnClick="ApplyButton_Click" />
    </form>
</body>
</html>
