<%@ Page Language="C#" Inherits="Media_ImageManager_MoveOrCopyResource" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>폴더 선택</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <h2 class="title"><asp:Label ID="PageTitle" runat="server" Text="대상 폴더 선택" /></h2>
    <telerik:RadToolBar ID="AddrBookToolBar" runat="server" OnClientButtonClicked="window.close">
        <Items>
            <telerik:RadToolBarButton Text="닫기" Value="Close" />
        </Items>
    </telerik:RadToolBar>
    <telerik:RadTreeView ID="ResourceTreeView" runat="server" />
    </form>
</body>
</html>
