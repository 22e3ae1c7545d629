<%@ Control Language="C#" %>
<w:GroupArea id="gaCustomVariable" runat="server" Title="Custom variable">
  Keyword: <w:EditBox id="ebKeywordName" runat="server" Bind="AgencyVariables.Keyword.Name" Enabled="false" /><br />
  Agency variable: <w:EditBox id="ebCVName" runat="server" Bind="AgencyVariables.Name" Enabled="false" /><br />
  Data type: <w:DropDownBox id="ddDataType" runat="server" Bind="AgencyVariables.Type" EnumType="Welririx.Core.AgencyVariables.VariableType" Enabled="false" /><br />
  Value: <w:EditBox id="ebValueAsString" runat="server" Bind="AgencyVariables.ValueAsString" Required="true" /><br />
  Comments: <w:HTMLComments id="ebComments" runat="server" Bind="AgencyVariables.Comments" />
</w:GroupArea>
