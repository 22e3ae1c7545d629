<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.RuleDetails" %>
<w:GroupArea id="gaRule" runat="server" Title="Rule">
  Name: <w:EditBox id="ebRuleName" runat="server" Bind="KeywordRule.Name" Enabled="false" /><br />
  Namespace: <w:EditBox id="ebNameSpace" runat="server" Bind="KeywordRule.ProductFamily" Enabled="false" /><br />
  Business object: <w:EditBox id="ebBusinessObject" runat="server" Bind="KeywordRule.BusinessObject" Enabled="false" /><br />
  Method: <w:EditBox id="ebMethod" runat="server" Bind="KeywordRule.Method" Enabled="false" /><br />
  Category: <w:EditBox id="ebCategory" runat="server" Bind="KeywordRule.Category" Required="true" /><br />
  Returns: <w:DropDownBox id="ddbReturnDataType" runat="server" Bind="KeywordRule.DataType" EnumType="Welririx.Core.DataOutput.KeywordDataType" Enabled="false" />
</w:GroupArea>
<w:GroupArea id="gaParameter" runat="server" Title="Parameters">
  <w:Grid id="grdParameter" runat="server">
    <w:GridColumn id="gcKey" runat="server" HeaderText="#" />
    <w:GridColumn id="gcRuleParametrKey" runat="server" Visible="false" />
    <w:GridColumn id="gcDisplayName" runat="server" HeaderText="Display name" Editable="true" />
    <w:GridColumn id="gcDataType" runat="server" HeaderText="Data type" />
    <w:GridColumn id="gcRemarks" runat="server" HeaderText="Remarks" Editable="true" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="gaDerivedKeyword" runat="server" Title="Derived keywords that use it">
  <w:Grid id="grdDerivedKeyword" runat="server">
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
