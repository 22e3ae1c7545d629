<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.RemoveCustomVariableKeyword" %>
<p><asp:Label id="lblRemoveCVHeading" runat="server" /></p>
<w:GroupArea id="GroupArea1" runat="server" Title="Custom variable">
  Keyword: <w:EditBox id="ebKeywordName" runat="server" Bind="AgencyVariables.Keyword.Name" Enabled="false" /><br />
  Agency variable: <w:EditBox id="ebCVName" runat="server" Bind="AgencyVariables.Name" Enabled="false" /><br />
  Data type: <w:EditBox id="ebCVDataType" runat="server" Bind="AgencyVariables.Type" Enabled="false" /><br />
  Value: <w:EditBox id="ebValueAsString" runat="server" Bind="AgencyVariables.ValueAsString" Enabled="false" /><br />
  Comments: <w:HTMLComments id="ebComments" runat="server" Bind="AgencyVariables.Comments" Enabled="false" />
</w:GroupArea>
<w:GroupArea id="gaCVInUseOtherDerivedKeyword" runat="server" Title="Derived keywords that use it" Visible="false">
  <w:Grid id="grdCVInUseOtherDerivedKeyword" runat="server" KeyColumn="gcDerivedKeywordKey" DeleteEvent="OnCVDeleteInUseDerivedKeyword">
    <w:GridColumn id="gcDerivedKeywordKey" runat="server" Visible="false" />
    <w:GridColumn id="gcKeyword" runat="server" HeaderText="Derived keyword" />
    <w:GridColumn id="gcUsage" runat="server" HeaderText="Usage" />
    <w:GridColumn id="gcComments" runat="server" HeaderText="Comments" />
  </w:Grid>
</w:GroupArea>
