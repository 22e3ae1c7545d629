<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select a file</title></head>
<body>
<form id="frmDirectoryFileSearch" runat="server">
  <div>
    Folder: <w:EditBox id="ebDirectoryPath" runat="server" Columns="70" />
    <w:NavigationButton id="btnSearch" runat="server" Text="Search" ClickEvent="OnClickSearch" />
    <w:NavigationButton id="btnUp" runat="server" Text="Up" ClickEvent="OnClickUp" />
  </div>
  <table>
    <tr>
      <td style="vertical-align: top"><w:UserControlContainer id="uccDirectories" runat="server" /></td>
      <td style="vertical-align: top">
        <w:Grid id="grdFiles" runat="server" SelectEvent="OnDblClickSendSelectedRecord" SelectText="Choose">
          <w:GridColumn id="gcFileName" runat="server" HeaderText="File" />
          <w:GridColumn id="gcAbsolutePath" runat="server" HeaderText="Absolute path" />
          <w:GridColumn id="gcRelativePath" runat="server" HeaderText="Relative path" />
        </w:Grid>
      </td>
    </tr>
  </table>
</form>
</body>
</html>
