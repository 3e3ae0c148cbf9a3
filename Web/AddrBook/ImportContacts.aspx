<%@ Page Language="C#" Inherits="AddrBook_ImportContacts" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>연락처 가져오기</title>
    <link rel="stylesheet" href="../Style.css" />
    <script type="text/javascript">
        function UpdateAndExit() {
            alert("연락처를 가져왔습니다.");
            if (window.opener && window.opener.RebindContact) {
                window.opener.RebindContact();
                window.close();
            }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <telerik:RadToolBar ID="DomainConnToolBar" runat="server" OnButtonClick="DomainConnToolBar_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="저장" Value="Save" />
        </Items>
    </telerik:RadToolBar>
    <p>CSV 파일(첫 줄은 name, email, subscribe, usrcol01~usrcol05 머리글): <asp:FileUpload ID="FileUpload" runat="server" /></p>
    <telerik:RadProgressArea ID="UploadProgressArea" runat="server" />
    </form>
</body>
</html>
