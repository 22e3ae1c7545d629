<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Core.DataOutput.AddCategory" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Add Category</title></head>
<body>
<form id="TableAddPage" runat="server">
  <w:GroupBox id="GroupBox1" runat="server" Title="New category of common rules">
    Category: <w:EditBox id="ebCategory" runat="server" Required="true" />
  </w:GroupBox>
  <w:NavigationBar id="NavigationBar" runat="server">
    <w:NavigationButton id="btnSaveCategory" runat="server" Text="Save" ClickEvent="OnClickSaveCategory" />
    <w:NavigationButton id="btnCancelCategory" runat="server" Text="Cancel" ClickEvent="OnClickAddCategoryCancel" />
  </w:NavigationBar>
</form>
</body>
</html>
