<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.CreateCustomVariableKeyword" %>
<w:GroupArea id="GroupArea1" runat="server">
  <p><asp:Label id="lblCVDetail" runat="server" Text="New custom variable" /></p>
  Name: <w:EditBox id="ebCVName" runat="server" Bind="AgencyVariables.Name" Required="true" /><br />
  Data type:
  <w:DropDownBox id="ddDataType" runat="server" Bind="AgencyVariables.Type">
    <w:DropDownItem id="dropDownItem1" runat="server" Text="UserValue" />
    <w:DropDownItem id="dropDownItem2" runat="server" Text="String" />
    <w:DropDownItem id="dropDownItem3" runat="server" Text="Int" />
    <w:DropDownItem id="dropDownItem4" runat="server" Text="Float" />
    <w:DropDownItem id="dropDownItem5" runat="server" Text="DateTime" />
  </w:DropDownBox><br />
  Value: <w:EditBox id="ebValueAsString" runat="server" Bind="AgencyVariables.ValueAsString" Required="true" /><br />
  Comments: <w:HTMLComments id="ebComments" runat="server" Bind="AgencyVariables.Comments" />
</w:GroupArea>
