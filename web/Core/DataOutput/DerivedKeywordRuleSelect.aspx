<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.DerivedKeywordRuleSelect" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select Rule</title></head>
<body>
<form id="frmDerivedKeywordRuleSelect" runat="server">
  <w:GroupArea id="gaLookUpOption" runat="server" Title="Find a rule">
    Rule name: <w:EditBox id="ebRuleName" runat="server" />
    Category: <w:EditBox id="ebCategory" runat="server" /><br />
    Returns: <w:DropDownBox id="ddReturnDataType" runat="server" Bind="KeywordRule.DataType" EnumType="Welririx.Core.DataOutput.KeywordDataType" />
    <w:EditBox id="ebReturnMonikerDataType" runat="server" Visible="false" />
    First parameter: <w:DropDownBox id="ddFirstParameterDatatype" runat="server" EnumType="Welririx.Core.DataOutput.KeywordDataType" />
    <w:EditBox id="ebParameterDataTypeMoniker" runat="server" Visible="false" />
  </w:GroupArea>
  <w:NavigationBar id="nbSelectRuleForDerivedKeyword" runat="server">
    <w:NavigationButton id="btnRuleSearch" runat="server" Text="Search" ClickEvent="OnClickRuleSearch" />
    <w:NavigationButton id="btnRuleClear" runat="server" Text="Clear" ClickEvent="OnClickSelectRuleClear" />
    <w:NavigationButton id="btnRuleDone" runat="server" Text="Done" ClickEvent="OnClickRuleDone" />
    <w:NavigationButton id="btnRuleCancel" runat="server" Text="Cancel" ClickEvent="OnClickRuleCancel" />
  </w:NavigationBar>
  <w:GroupArea id="gaLookUpResult" runat="server" Title="Rules">
    <w:Grid id="grdRuleResult" runat="server" Bind="RuleCollection" KeyColumn="RuleKey" SelectEvent="OnSelectRule">
      <w:GridColumn DataField="Signature" runat="server" HeaderText="Signature" />
      <w:GridColumn DataField="Category" runat="server" HeaderText="Category" />
      <w:GridColumn DataField="InvokeMoniker" runat="server" HeaderText="Business object" />
    </w:Grid>
  </w:GroupArea>
  <w:GroupArea id="gaSelectedRuleParameter" runat="server" Title="Parameters of the rule">
    <w:Grid id="grdSelectedRuleParameter" runat="server" UpdateEvent="OnClickEditRuleParameterValue">
      <w:GridColumn DataField="gcParameterOrder" runat="server" HeaderText="Order" />
      <w:GridColumn DataField="gcParameterName" runat="server" HeaderText="Parameter" />
      <w:GridColumn DataField="gcParameterType" runat="server" HeaderText="Data type" />
      <w:GridColumn DataField="gcParameterValue" runat="server" HeaderText="Value" Editable="true" />
    </w:Grid>
  </w:GroupArea>
  <w:GroupArea id="GroupArea1" runat="server" />
</form>
</body>
</html>
