<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.ModifyDerivedKeyword" %>
<w:GroupArea id="gaDerivedKeywordInfo" runat="server" Title="Derived keyword">
  Name: <w:EditBox id="ebDerivedKeywordName" runat="server" Bind="DerivedKeyword.Keyword.Name" Required="true" Enabled="false" /><br />
  Data type: <w:DropDownBox id="ddDKDataType" runat="server" Bind="DerivedKeyword.Keyword.DataType" EnumType="Welririx.Core.DataOutput.KeywordDataType" Enabled="false" /><br />
  Data type moniker: <w:EditBox id="ebDKDataTypeMoniker" runat="server" Bind="DerivedKeyword.Keyword.DataTypeMoniker" /><br />
  <w:CheckBox id="chkForImport" runat="server" Text="For import" /><br />
  Category: <w:EditBox id="ebCategory" runat="server" Bind="DerivedKeyword.Category" Required="true" /><br />
  Base keyword: <w:EditBox id="ebBaseKeyword" runat="server" ChangeEvent="OnChangeBaseKeyword" />
  <w:NavigationButton id="btnBaseKeywordLookup" runat="server" Text="Look up" ClickEvent="OnBaseKeywordPopup" />
</w:GroupArea>
<w:GroupArea id="gaRule" runat="server" Title="Rules">
  <w:NavigationButton id="btnAddRule" runat="server" Text="Add Rule" ClickEvent="OnClickAddRule" />
  <w:Grid id="grdRule" runat="server" KeyColumn="gcIdentityKey" EditEvent="OnClickEditRule" DeleteEvent="OnClickDKDeleteRule">
    <w:GridColumn DataField="gcDerivedRuleOrder" runat="server" HeaderText="Order" />
    <w:GridColumn DataField="gcDerivedKeywordRuleName" runat="server" HeaderText="Rule" />
    <w:GridColumn DataField="gcDerivedRuleTextDisplay" runat="server" HeaderText="Signature" />
    <w:GridColumn DataField="gcDerivedKeywordUsage" runat="server" HeaderText="Usage" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="GroupArea2" runat="server" Title="Derived keyword text">
  <w:EditBox id="edDerivedKeywordText" runat="server" Columns="80" Enabled="false" />
</w:GroupArea>
<w:GroupArea id="gaInUseOtherDerivedKeyword" runat="server" Title="Derived keywords that use it">
  <w:Grid id="grdInUseOtherDerivedKeyword" runat="server">
    <w:GridColumn DataField="gcname" runat="server" HeaderText="Derived keyword" />
    <w:GridColumn DataField="gcUsage" runat="server" HeaderText="Usage" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="gaComments" runat="server" Title="Comments">
  <w:TextTemplate id="ttCommentsLink" runat="server">
    <w:Label id="lblHideViewComments" runat="server" Text="Hide" ClickEvent="OnClickDKComments" />
  </w:TextTemplate>
  <w:UserControlContainer id="uccComments" runat="server" />
</w:GroupArea>
