<%@ Page Language="C#" Inherits="Media_ImageManager_Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>이미지 관리</title>
    <link rel="stylesheet" href="../../Style.css" />
</head>
<body>
    <form id="formD" runat="server">
    <asp:ScriptManager ID="MainScriptManager" runat="server" />
    <telerik:RadCodeBlock ID="cb0" runat="server">
        <script type="text/javascript">
            function MediaCommand(sender, args) {
                var value = args.get_item().get_value();
                if (value == "Rename")
                    $find("<%= MainTreeView.ClientID %>").editSelected();
                else
                    $find("<%= RadAjaxManager.ClientID %>").ajaxRequest(value);
            }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadCodeBlock ID="cb1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager" runat="server" OnAjaxRequest="RadAjaxManager_AjaxRequest" />
    <telerik:RadSplitter ID="MainSplitter" runat="server">
        <telerik:RadPane ID="MenuPane" runat="server">
            <telerik:RadToolBar ID="MainToolBar" runat="server" OnClientButtonClicked="MediaCommand">
                <Items>
                    <telerik:RadToolBarButton Text="새 폴더" Value="New" />
                    <telerik:RadToolBarButton Text="이름 바꾸기" Value="Rename" />
                    <telerik:RadToolBarButton Text="삭제" Value="Delete" />
                    <telerik:RadToolBarButton Text="새로 고침" Value="Refresh" />
                </Items>
            </telerik:RadToolBar>
        </telerik:RadPane>
        <telerik:RadPane ID="MainPane" runat="server">
            <telerik:RadSplitter ID="InnerSplitter" runat="server">
                <telerik:RadPane ID="NavigatorPane" runat="server">
                    <telerik:RadTreeView ID="MainTreeView" runat="server" OnNodeEdit="MainTreeView_NodeEdit" />
                </telerik:RadPane>
                <telerik:RadSplitBar ID="RadSplitBar1" runat="server" />
                <telerik:RadPane ID="InnerMainPane" runat="server" />
            </telerik:RadSplitter>
        </telerik:RadPane>
    </telerik:RadSplitter>
    <telerik:RadContextMenu ID="MediaContextMenu" runat="server" OnClientItemClicked="MediaCommand">
        <Items>
            <telerik:RadMenuItem Text="새 폴더" Value="New" />
            <telerik:RadMenuItem Text="새로 고침" Value="Refresh" />
        </Items>
        <Targets>
            <telerik:ContextMenuControlTarget ControlID="InnerMainPane" />
        </Targets>
    </telerik:RadContextMenu>
    <telerik:RadContextMenu ID="ImageContextMenu" runat="server" OnClientItemClicked="MediaCommand">
        <Items>
            <telerik:RadMenuItem Text="새 폴더" Value="New" />
            <telerik:RadMenuItem Text="이름 바꾸기" Value="Rename" />
            <telerik:RadMenuItem Text="삭제" Value="Delete" />
            <telerik:RadMenuItem Text="새로 고침" Value="Refresh" />
        </Items>
        <Targets>
            <telerik:ContextMenuControlTarget ControlID="MainTreeView" />
        </Targets>
    </telerik:RadContextMenu>
    </form>
</body>
</html>
