<%@ Control Language="C#" Inherits="Welririx.Core.DataOutput.ImportKeywordAndRule" %>
<w:GroupArea id="gaAddKeyword" runat="server">
  <p><w:Label id="lblHeading" runat="server" /></p>
  <w:Tree id="trNewKeyword" runat="server" ExpandEvent="OnExpandCreateTreeNode" />
  <w:TextTemplate id="ttCreateKeywords" runat="server">
    <w:Label id="lblCreateKeywords" runat="server" Text="Create Keywords" ClickEvent="OnClickCreateKeywordsOrRules" />
  </w:TextTemplate>
</w:GroupArea>
<w:GroupBox id="gbDisplayErrors" runat="server" Visible="false">
  <w:GroupArea id="gaDisplayError" runat="server">
    <w:Label id="lblErrorDisplay" runat="server" Text="These were not created:" Visible="false" />
    <w:TextTemplate id="ttProperty" runat="server" />
  </w:GroupArea>
</w:GroupBox>
