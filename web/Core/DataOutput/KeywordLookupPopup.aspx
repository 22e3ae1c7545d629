<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.KeywordLookupPopup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Keyword Lookup</title></head>
<body>
<form id="frmKeywordLookupPopup" runat="server">
  <w:GroupArea id="gaLookUpOption" runat="server" Title="Find a keyword">
    Name: <w:EditBox id="ebKeywordName" runat="server" /><br />
    Keyword type: <w:DropDownBox id="ddKeywordType" runat="server" EnumType="Welririx.Core.DataOutput.KewordType" ChangeEvent="OnSelectKeywordType" /><br />
    <w:UserControlContainer id="uccProdFamily" runat="server" />
    Data type: <w:DropDownBox id="ddReturnDataType" runat="server" EnumType="Welririx.Core.DataOutput.KeywordDataType">
      <w:DropDownItem runat="server" Text="None" />
    </w:DropDownBox>
    <w:EditBox id="ebDataTypeMoniker" runat="server" Visible="false" />
    <w:EditBox id="ebCategory" runat="server" Visible="false" />
  </w:GroupArea>
  <w:NavigationBar id="NavigationBar1" runat="server">
    <w:NavigationButton id="btnKeywordSearch" runat="server" Text="Search" ClickEvent="OnClickSearchKeyword" />
    <w:NavigationButton id="btnKeywordClear" runat="server" Text="Clear" ClickEvent="OnClickBaseKeywordClear" />
  </w:NavigationBar>
  <w:GroupArea id="gaBaseKeywordLookupResult" runat="server" Title="Keywords">
    <w:Grid id="gdsearch" runat="server" KeyColumn="gcKeywordKey" SelectEvent="OnClickSelectBaseKeyword">
      <w:GridColumn DataField="gcKeyword" runat="server" HeaderText="Keyword" />
      <w:GridColumn DataField="gcDatatype" runat="server" HeaderText="Data type" />
      <w:GridColumn DataField="gcType" runat="server" HeaderText="Type" />
      <w:GridColumn DataField="gcComments" runat="server" HeaderText="Comments" />
    </w:Grid>
  </w:GroupArea>
</form>
</body>
</html>
