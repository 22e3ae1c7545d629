<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.ModifyBOKeyword" %>
<w:GroupArea id="gaModifyPage" runat="server">
  <p><w:Label id="lblHeading" runat="server" /></p>
  <w:GroupArea id="GroupArea1" runat="server" Title="Modify business-object keyword">
    Keyword: <w:EditBox id="ebKeywordName" runat="server" Bind="BOKeyword.Keyword.Name" Enabled="false" /><br />
    Property: <w:EditBox id="ebBusinessObjectProperty" runat="server" Bind="BOKeyword.Property" Enabled="false" />
  </w:GroupArea>
  <w:GroupArea id="gaDerivedKeywords" runat="server" Title="Derived keywords that use it">
    <w:Grid id="grdDerivedKeywords" runat="server">
      <w:GridColumn id="gcKeywordKey" runat="server" Visible="false" />
      <w:GridColumn id="gcKeywordName" runat="server" HeaderText="Derived keyword" />
      <w:GridColumn id="gcUsage" runat="server" HeaderText="Usage" />
      <w:GridColumn id="gcComments" runat="server" HeaderText="Comments" />
    </w:Grid>
  </w:GroupArea>
  <w:GroupArea id="gaComments" runat="server" Title="Comments">
    <w:TextTemplate id="ttCommentsLink" runat="server">
      <w:Label id="lblAddViewComments" runat="server" Text="Hide" ClickEvent="OnClickCommentsInformation" />
    </w:TextTemplate>
    <w:UserControlContainer id="uccComments" runat="server" />
  </w:GroupArea>
</w:GroupArea>
