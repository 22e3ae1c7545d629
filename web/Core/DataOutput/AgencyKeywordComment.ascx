<%@ Control Language="C#" Inherits="Welririx.Core.DataOutput.AgencyKeywordComment" %>
<w:HTMLComments id="HTMLComments" runat="server" Bind="AgencyKeyword.Keyword.Comments" Enabled="false" />
