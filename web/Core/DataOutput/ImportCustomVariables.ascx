<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.ImportCustomVariables" %>
<w:GroupArea id="gaCustomVariable" runat="server">
  <p><w:Label id="lblCVHeading" runat="server" /></p>
  <w:TextTemplate id="ttCustomVariable" runat="server">
    <w:Label id="lblCVSelectAll" runat="server" Text="Select all" ClickEvent="OnClickCVSelectAll" />
    <w:Label id="lblCVClearAll" runat="server" Text="Clear all" ClickEvent="OnClickCVClearAll" />
  </w:TextTemplate>
  <w:Grid id="grdCustomVariable" runat="server" SelectionMode="Multiple">
    <w:GridColumn id="gcCustomVariableKey" runat="server" Visible="false" />
    <w:GridColumn id="gcCustomVariableValue" runat="server" HeaderText="Agency variable" />
    <w:GridColumn id="gcCustomVariableDataType" runat="server" HeaderText="Data type" />
  </w:Grid>
</w:GroupArea>
<w:GroupArea id="gaAddCustomVariable" runat="server">
  <w:TextTemplate id="ttCreateCustomVaraibles" runat="server">
    <w:Label id="lblCreateCustomVariables" runat="server" Text="Create Custom Variables" ClickEvent="OnClickCreateCustomVariable" />
  </w:TextTemplate>
</w:GroupArea>
<w:GroupBox id="gbDisplayErrors" runat="server" Visible="false">
  <w:GroupArea id="gaDisplayError" runat="server">
    <w:Label id="lblErrorDisplay" runat="server" />
  </w:GroupArea>
</w:GroupBox>
