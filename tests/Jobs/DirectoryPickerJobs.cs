/*
 * Tests the file and folder pickers reached from Default.aspx against a real temporary folder
 * tree. The constructor builds a unique folder for each test instance, holding docs/old, empty,
 * top.txt and docs/inner.txt. Dispose deletes it recursively. Tree events carry full paths as node
 * ids, and each test checks which paths the page renders and what it returns to Default.aspx.
 */
using System;
using System.IO;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Jobs
{
    /// <summary>The file and folder pickers, opened from the start page as a user does.</summary>
    public class DirectoryPickerJobs : IClassFixture<Site>, IDisposable
    {
        private const string Tree = "uccDirectories_trDirectories";
        private readonly Site m_site;
        private readonly string m_folder;

        public DirectoryPickerJobs(Site site)
        {
            m_site = site;
            // The Guid gives each test instance its own folder, so tests sharing the Site do not
            // see each other's files.
            m_folder = Path.Combine(Path.GetTempPath(), "picker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(m_folder, "docs", "old"));
            Directory.CreateDirectory(Path.Combine(m_folder, "empty"));
            File.WriteAllText(Path.Combine(m_folder, "top.txt"), "top");
            File.WriteAllText(Path.Combine(m_folder, "docs", "inner.txt"), "inner");
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Joins the parts under the test folder, e.g. Sub("docs", "old") gives the folder/docs/old
        /// path.
        /// </summary>
        private string Sub(params string[] parts)
        {
            return Path.Combine(m_folder, Path.Combine(parts));
        }

        [Fact]
        public void FilePickerBrowsesAndReturnsTheChosenFile()
        {
            Browser browser = m_site.NewBrowser().Get("Default.aspx").Submit("btnFilePicker", "ebFolder", m_folder);
            Assert.Contains("DirectoryFileSearch.aspx", browser.Url);
            // Both subfolders appear as clickable tree nodes, and the top-level file is listed.
            Assert.Contains(Tree + "~click~" + Sub("docs"), browser.Html);
            Assert.Contains(Tree + "~click~" + Sub("empty"), browser.Html);
            Assert.Contains(Sub("top.txt"), browser.Html);

            browser.Event(Tree + "~expand~" + Sub("docs"));
            Assert.Contains(Tree + "~click~" + Sub("docs", "old"), browser.Html);

            // Clicking docs lists docs' files in place of the top folder's, so only one folder's
            // files show at a time.
            browser.Event(Tree + "~click~" + Sub("docs"));
            Assert.Contains(Sub("docs", "inner.txt"), browser.Html);
            Assert.DoesNotContain(Sub("top.txt"), browser.Html);

            // Up moves to the parent folder, shown with a trailing '/'.
            browser.Event("btnUp~click");
            Assert.Equal(m_folder + "/", browser.Value("ebDirectoryPath"));
            Assert.Contains(Sub("top.txt"), browser.Html);
            // A second Up would leave the folder the picker was opened at; it is refused with an
            // access message naming the parent, and the tree does not gain the start folder as a
            // node.
            browser.Event("btnUp~click");
            Assert.Equal("Access to the folder " + Path.GetDirectoryName(m_folder) + "/ is denied.", browser.Message);
            Assert.DoesNotContain(Tree + "~click~" + m_folder, browser.Html);

            browser.Event("btnSearch~click", "ebDirectoryPath", Sub("docs"));
            Assert.Contains(Sub("docs", "inner.txt"), browser.Html);
            Assert.Contains(Tree + "~click~" + Sub("docs", "old"), browser.Html);

            // Selecting row 0 returns to Default.aspx, which shows the file's name and full path
            // separated by '|'.
            browser.Event("grdFiles~select~0");
            Assert.EndsWith("Default.aspx", browser.Url);
            Assert.Equal("inner.txt | " + Sub("docs", "inner.txt") + " |", browser.Text("lblChosenFile"));
        }

        [Fact]
        public void FilePickerShowsTheInvalidFolderMessage()
        {
            // A folder that does not exist gives a message and no tree nodes at all.
            Browser browser = m_site.NewBrowser().Get("Default.aspx").Submit("btnFilePicker", "ebFolder", Sub("missing"));
            Assert.Equal("The folder does not exist.", browser.Message);
            Assert.DoesNotContain(Tree + "~click~", browser.Html);
        }

        [Fact]
        public void FolderPickerReturnsTheClickedFolder()
        {
            Browser browser = m_site.NewBrowser().Get("Default.aspx").Submit("btnFolderPicker", "ebFolder", m_folder);
            Assert.Contains("DirectoryFolderSearch.aspx", browser.Url);
            browser.Event(Tree + "~expand~" + Sub("docs"));
            // In the folder picker, clicking a node returns that folder directly.
            browser.Event(Tree + "~click~" + Sub("docs", "old"));
            Assert.EndsWith("Default.aspx", browser.Url);
            Assert.Equal(Sub("docs", "old"), browser.Text("lblChosenFolder"));

            browser.Submit("btnFolderPicker", "ebFolder", Sub("empty"));
            // A folder with no subfolders is refused when the picker opens.
            Assert.Equal("The folder " + Sub("empty") + "/ has no subfolders.", browser.Message);
            // Opened at the empty folder, searching its parent is refused, and nothing above the
            // start folder appears in the tree.
            browser.Event("btnSearch~click", "ebDirectoryPath", m_folder);
            Assert.Equal("Access to the folder " + m_folder + "/ is denied.", browser.Message);
            Assert.DoesNotContain(Tree + "~click~" + Sub("docs"), browser.Html);
        }
    }
}
