<%@ Control Language="C#" %>
<w:HTMLComments id="RuleComments" runat="server" Bind="KeywordRule.Comments" Enabled="false" />
