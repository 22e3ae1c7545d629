using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    public class DirectoryFolderTree : System.Web.UI.UserControl
    {

        #region Events
        /// <summary>
        /// Nothing here attaches this handler, so it runs only if the markup wires Page_Load by
        /// name.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
        }
        #endregion

    }
}
