/*
 * Opens the Keyword Manager by loading the start page and submitting btnKeywordManager. Extension
 * methods then supply the main tree's id, so tests name only the nodes.
 */
namespace Welririx.KeywordManager.Tests.Support
{
    /// <summary>Opens the Keyword Manager from the start page, as a user does.</summary>
    public static class Manager
    {
        public const string Tree = "trKeyword";
        public const string NewTree = "uccKeywordDetails_trNewKeyword";

        public static Browser Open(Site site)
        {
            return site.NewBrowser().Get("Default.aspx").Submit("btnKeywordManager");
        }

        public static Browser Click(this Browser browser, string node)
        {
            // Posts the argument "trKeyword~click~node".
            return browser.Event(Tree + "~click~" + node);
        }

        public static Browser Expand(this Browser browser, params string[] nodes)
        {
            // Posts one expand per node in the given order, so a parent must come before its
            // children.
            foreach (string node in nodes) browser.Event(Tree + "~expand~" + node);
            return browser;
        }

        public static Browser Menu(this Browser browser, string node, string text)
        {
            return browser.Menu(Tree, node, text);
        }

        public static bool HasNode(this Browser browser, string node)
        {
            return browser.HasNode(Tree, node);
        }

        /// <summary>Whether the field with that id is disabled.</summary>
        public static bool IsDisabled(this Browser browser, string id)
        {
            // The id goes into the pattern unescaped, and the first tag with that id, or a
            // prefixed one, is used.
            System.Text.RegularExpressions.Match tag = System.Text.RegularExpressions.Regex.Match(browser.Html, "<[^>]*id=\"([^\"]*_)?" + id + "\"[^>]*>");
            // Also false when no such element exists.
            return tag.Success && tag.Value.Contains("disabled=\"disabled\"");
        }
    }
}
