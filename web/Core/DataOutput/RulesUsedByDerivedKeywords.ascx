<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.RulesUsedByDerivedKeywords" %>
<p><asp:Label id="lblDeleteRuleHeading" runat="server" Text="Derived keywords use this rule; it can't be deleted until they are." /></p>
<w:GroupArea id="gaRule" runat="server" Title="Rule">
  Name: <w:EditBox id="ebRuleName" runat="server" Bind="KeywordRule.Name" Enabled="false" /><br />
  Namespace: <w:EditBox id="ebNameSpace" runat="server" Bind="KeywordRule.ProductFamily" Enabled="false" /><br />
  Business object: <w:EditBox id="ebBusinessObject" runat="server" Bind="KeywordRule.BusinessObject" Enabled="false" /><br />
  Method: <w:EditBox id="ebMethod" runat="server" Bind="KeywordRule.Method" Enabled="false" /><br />
  Category: <w:EditBox id="ebCategory" runat="server" Bind="KeywordRule.Category" Enabled="false" /><br />
  Returns: <w:DropDownBox id="ddbReturnDataType" runat="server" Bind="KeywordRule.DataType" EnumType="Welririx.Core.DataOutput.KeywordDataType" Enabled="false" />
</w:GroupArea>
<w:GroupArea id="gaParameter" runat="server" Title="Parameters">
  <w:Grid id="grdParameter" runat="server" Enabled="false">
    <w:GridColumn id="gcKey" runat="server" HeaderText="#" />
    <w:GridColumn id="gcRuleParametrKey" runat="server" Visible="false" />
    <w:GridColumn id="gcDisplayName" runat="server" HeaderText="Display name" />
    <w:GridColumn id="gcDataType" runat="server" HeaderText="Data type" />
    <w:GridColumn id="gcRemarks" runat="server" HeaderText="Remarks" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="gaInUseOtherDerivedKeyword" runat="server" Title="Derived keywords that use it" Visible="false">
  <w:Grid id="grdInUseOtherDerivedKeyword" runat="server" KeyColumn="gcDerivedKeywordKey" DeleteEvent="OnDeleteInUseDerivedKeyword">
    <w:GridColumn id="gcDerivedKeywordKey" runat="server" Visible="false" />
    <w:GridColumn id="gcKeyword" runat="server" HeaderText="Derived keyword" />
    <w:GridColumn id="gcUsage" runat="server" HeaderText="Usage" />
    <w:GridColumn id="gcComments" runat="server" HeaderText="Comments" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="gaComments" runat="server" Title="Comments">
  <w:TextTemplate id="ttCommentsLink" runat="server">
    <w:Label id="lblAddViewComments" runat="server" Text="Hide" ClickEvent="OnClickViewComments" />
  </w:TextTemplate>
  <w:UserControlContainer id="uccRuleComments" runat="server" />
</w:GroupArea>
