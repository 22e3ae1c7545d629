<%@ Control Language="C#" Inherits="Welririx.Core.DataOutput.DirectoryFolderTree" %>
<w:Tree id="trDirectories" runat="server" ExpandEvent="OnExpandNode" ClickEvent="OnClickNode" />
