using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core;

namespace Welririx.Core.DataOutput
{
	/// <summary>
	///		Summary description for BOKeywordDetails.
	/// </summary>
	public class BOKeywordDetails : System.Web.UI.UserControl
	{
 		/// <summary>
 		/// These fields are filled from controls with matching IDs in the markup, so a field
 		/// renamed on one side only stays null.
 		/// </summary>
 		protected GroupArea gaComments;
		protected TextTemplate ttCommentsLink;
		protected UserControlContainer uccComments;
		protected EditBox ebBusinessObjectProperty;
		protected EditBox ebKeywordName;
		protected Welririx.UI.Web.Controls.Label lblHeading;
		protected GroupArea GroupArea1;
		protected Welririx.UI.Web.Controls.Grid grdDerivedKeywords;
		protected GroupArea gaDerivedKeywords;
		protected GroupArea gaDisplayPage;

		#region Events

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load handler is attached before Init
        /// is raised and well before Load fires.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // Skipping the base call would stop the Init event from being raised for this control.
            base.OnInit(e);
        }

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}

        #endregion

	}
}
