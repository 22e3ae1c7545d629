<%@ Control Language="C#" %>
<w:HTMLComments id="htmComments" runat="server" Bind="DerivedKeyword.Keyword.Comments" Enabled="false" />
