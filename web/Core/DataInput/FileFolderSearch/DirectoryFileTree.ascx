<%@ Control Language="C#" Inherits="Welririx.Core.DataInput.DirectoryFileTree" %>
<w:Tree id="trDirectories" runat="server" ExpandEvent="OnExpandNode" ClickEvent="OnClickNode" />
