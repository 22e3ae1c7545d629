<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.ManageKeywordAndRule" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Keyword Manager</title>
  <style>
    .tree ul { list-style: none; padding-left: 1.2em; margin: 0; }
    .tree a.selected { font-weight: bold; }
    .tree a.menu, .validation { font-size: smaller; color: #a00; }
    .messagebox { border: 1px solid #888; background: #ffd; padding: 0.5em; margin: 0.5em 0; }
    td { vertical-align: top; }
  </style>
</head>
<body>
<form id="frmManageKeywordAndRule" runat="server">
  <table>
    <tr>
      <td>
        <w:GroupBox id="gbLeft" runat="server">
          <w:GroupBox id="gbSearchKeyword" runat="server">
            Search: <w:EditBox id="ebSearchKeyword" runat="server" Columns="30" />
          </w:GroupBox>
          <w:Tree id="trKeyword" runat="server" ExpandEvent="OnExpandExistingTreeNode" ClickEvent="OnClickExistingTreeNode" />
        </w:GroupBox>
      </td>
      <td>
        <w:Splitter id="SplTreeAndKeywordDetailsSpliter" runat="server" />
      </td>
      <td>
        <w:NavigationBar id="nbManageKeyword" runat="server">
          <w:NavigationButton id="btnSave" runat="server" Text="Save" ClickEvent="OnClickSave" />
          <w:NavigationButton id="btnCancel" runat="server" Text="Cancel" ClickEvent="OnClickCancel" />
          <w:NavigationButton id="btnSearch" runat="server" Text="Search" ClickEvent="OnClickKeywordSearch" />
          <w:NavigationButton id="btnClear" runat="server" Text="Clear" ClickEvent="OnClickClear" />
        </w:NavigationBar>
        <w:GroupBox id="gbRight" runat="server">
          <w:UserControlContainer id="uccKeywordDetails" runat="server" />
        </w:GroupBox>
      </td>
    </tr>
  </table>
</form>
</body>
</html>
