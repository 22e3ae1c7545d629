using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
	/// <summary>
	/// User control for importing keywords and rules.
	/// </summary>
    public class ImportKeywordAndRule : System.Web.UI.UserControl
    {
        #region UI Controls
        /// <summary>
        /// Each field is assigned from the markup control whose ID matches its name. Renaming one
        /// without the other leaves the field null at run time.
        /// </summary>
        protected TextTemplate ttCreateKeywords;
		protected Welririx.UI.Web.Controls.Label lblCreateKeywords;
		protected GroupArea gaAddKeyword;
		protected Welririx.UI.Web.Controls.Label lblHeading;
		protected Tree trNewKeyword;
		
		protected GroupBox gbDisplayErrors;
		protected GroupArea gaDisplayError;
		protected TextTemplate ttProperty;
		protected Welririx.UI.Web.Controls.Label lblErrorDisplay;
        #endregion UI Controls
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
      
    }//End of class ImportKeywordAndRule
}//End of namespace Welririx.Core.DataOutput
