using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
	/// <summary>
	/// This page lets the user to search for a keyword type.
	/// </summary>
    public class KeywordLookupPopup : Welririx.UI.Web.Controls.Page
    {
        #region UI Controls
        /// <summary>
        /// These fields are filled from the markup controls whose IDs match their names. A rename
        /// on one side alone leaves that field null at run time.
        /// </summary>
        protected GroupArea gaLookUpOption;
		protected DropDownBox	ddReturnDataType;
		protected EditBox	ebKeywordName;
		protected DropDownBox	ddKeywordType;
		protected Grid	gdsearch;
		protected GroupArea	gaBaseKeywordLookupResult;
		protected EditBox	ebDataTypeMoniker;
		protected EditBox	ebCategory;
		protected UserControlContainer uccProdFamily;
		protected NavigationBar NavigationBar1;
        #endregion UI Controls

        #region Page Events

        /// <summary>
        /// Intilaise the web page, add events to be trapped if any
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event args</param>	
        private void Page_Load(object sender, System.EventArgs e)
        {
                       
        }

        /// <summary>
        /// This event is triggered when the control is loaded
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent wires Page_Load during Init, so the handler exists before Load
            // is raised. base.OnInit still has to run so the base page raises Init.
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
		
        #endregion					
    }//End of class KeywordLookupPopup
}//End of namespace Welririx.Core.DataOutput
