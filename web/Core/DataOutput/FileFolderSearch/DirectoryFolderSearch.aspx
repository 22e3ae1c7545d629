<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select a folder</title></head>
<body>
<form id="frmDirectoryFolderSearch" runat="server">
  <div>
    Folder: <w:EditBox id="ebDirectoryPath" runat="server" Columns="70" />
    <w:NavigationButton id="btnSearch" runat="server" Text="Search" ClickEvent="OnClickSearch" />
    <w:NavigationButton id="btnUp" runat="server" Text="Up" ClickEvent="OnClickUp" />
  </div>
  <w:UserControlContainer id="uccDirectories" runat="server" />
</form>
</body>
</html>
