<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.DerivedKeywordDetails" %>
<w:GroupArea id="gaDerivedKeywordInfo" runat="server" Title="Derived keyword">
  Name: <w:EditBox id="ebDerivedKeywordName" runat="server" Bind="DerivedKeyword.Keyword.Name" Enabled="false" /><br />
  Data type: <w:EditBox id="ebDKDataType" runat="server" Bind="DerivedKeyword.Keyword.DataType" Enabled="false" /><br />
  Data type moniker: <w:EditBox id="ebDKDataTypeMoniker" runat="server" Bind="DerivedKeyword.Keyword.DataTypeMoniker" Enabled="false" /><br />
  Category: <w:EditBox id="ebDKCategory" runat="server" Bind="DerivedKeyword.Category" Enabled="false" /><br />
  Base keyword: <w:EditBox id="ebBaseKeyword" runat="server" Enabled="false" />
</w:GroupArea>
<w:GroupArea id="gaRule" runat="server" Title="Rules">
  <w:Grid id="grdRule" runat="server">
    <w:GridColumn id="gcDerivedRuleKey" runat="server" Visible="false" />
    <w:GridColumn id="gcDerivedRuleOrder" runat="server" HeaderText="Order" />
    <w:GridColumn id="gcDerivedKeywordRuleName" runat="server" HeaderText="Rule" />
    <w:GridColumn id="gcDerivedRuleTextDisplay" runat="server" HeaderText="Signature" />
    <w:GridColumn id="gcUsage" runat="server" HeaderText="Usage" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="GroupArea2" runat="server" Title="Derived keyword text">
  <w:EditBox id="ebDerivedKeywordText" runat="server" Columns="80" Enabled="false" />
</w:GroupArea>
<w:GroupArea id="gaDKInUseOtherDerivedKeyword" runat="server" Title="Derived keywords that use it">
  <w:Grid id="grdDKInUseOtherDerivedKeyword" runat="server">
    <w:GridColumn id="gcname" runat="server" HeaderText="Derived keyword" />
    <w:GridColumn DataField="gcUsage" runat="server" HeaderText="Usage" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="gaComments" runat="server" Title="Comments">
  <w:TextTemplate id="ttCommentsLink" runat="server">
    <w:Label id="lblHideViewComments" runat="server" Text="Hide" ClickEvent="OnClickDKComments" />
  </w:TextTemplate>
  <w:UserControlContainer id="uccComments" runat="server" />
</w:GroupArea>
