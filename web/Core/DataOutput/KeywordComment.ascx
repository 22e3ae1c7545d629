<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Core.DataOutput.KeywordComment" %>
<w:HTMLComments id="HTMLComments" runat="server" Bind="BOKeyword.Keyword.Comments" Enabled="false" />
