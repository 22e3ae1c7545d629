using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataInput
{
	/// <summary>
	/// User control that hosts the directory tree of the file search popup.
	/// </summary>
    public class DirectoryFileTree : System.Web.UI.UserControl
    {

        #region Page Events

        /// <summary>
        /// Intilaise the web page, add events to be trapped if any
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event args</param>	
        protected void Page_Load(object sender, System.EventArgs e)
        {
              
        }

        #endregion		
       
    }//End of class DirectoryFileTree
}//End of namespace Welririx.Core.DataInput
