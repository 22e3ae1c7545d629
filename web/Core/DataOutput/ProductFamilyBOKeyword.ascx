<%@ Control Language="C#" %>
Product family: <w:DropDownBox id="ddProductFamily" runat="server" ChangeEvent="OnSelectProductFamily" /><br />
Business object: <w:DropDownBox id="ddBusinessObject" runat="server" /><br />
