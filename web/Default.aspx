<%@ Page Language="C#" %>
<%@ Import Namespace="Welririx.Core" %>
<%@ Import Namespace="Welririx.UI.Web" %>
<script runat="server">
    // The host's part: open the applets, and show what the pickers return when they close.
    protected void OpenKeywordManager(object sender, EventArgs e)
    {
        ChildVisualApplet applet = AppletHost.Open("Welririx.Core.DataOutput.ManageKeywordAndRuleApplet", "~/Default.aspx", null);
        if (applet != null && applet.InitView().IsSuccess) AppletHost.Navigate();
    }

    protected void OpenFilePicker(object sender, EventArgs e)
    {
        var picker = (Welririx.Core.DataInput.DirectoryFileSearchApplet)AppletHost.Open(
            "Welririx.Core.DataInput.DirectoryFileSearchApplet", "~/Default.aspx", FileChosen);
        if (picker.InitView(ebFolder.Text, true, "").IsSuccess) AppletHost.Navigate();
    }

    protected void OpenFolderPicker(object sender, EventArgs e)
    {
        ChildVisualApplet picker = AppletHost.Open(
            "Welririx.Core.DataOutput.DirectoryFolderPathSearchApplet", "~/Default.aspx", FolderChosen);
        if (picker.InitView(ebFolder.Text).IsSuccess) AppletHost.Navigate();
    }

    static Result FileChosen(params object[] values)
    {
        HttpContext.Current.Session["ChosenFile"] = values;
        return Result.Success;
    }

    static Result FolderChosen(params object[] values)
    {
        HttpContext.Current.Session["ChosenFolder"] = values;
        return Result.Success;
    }

    static string Show(object value)
    {
        var values = value as object[];
        return values == null ? "" : HttpUtility.HtmlEncode(string.Join(" | ", Array.ConvertAll(values, Converter.CastToString)));
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        lblChosenFile.Text = Show(Session["ChosenFile"]);
        lblChosenFolder.Text = Show(Session["ChosenFolder"]);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Welririx</title></head>
<body>
<form id="frmHost" runat="server">
  <h1>Welririx</h1>
  <p><asp:Button id="btnKeywordManager" runat="server" Text="Keyword Manager" OnClick="OpenKeywordManager" /></p>
  <p>
    Folder: <asp:TextBox id="ebFolder" runat="server" Columns="60" />
    <asp:Button id="btnFilePicker" runat="server" Text="Choose a file" OnClick="OpenFilePicker" />
    <asp:Button id="btnFolderPicker" runat="server" Text="Choose a folder" OnClick="OpenFolderPicker" />
  </p>
  <p>Chosen file (name | absolute path | relative path): <asp:Label id="lblChosenFile" runat="server" /></p>
  <p>Chosen folder: <asp:Label id="lblChosenFolder" runat="server" /></p>
</form>
</body>
</html>
