using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core;

namespace Welririx.Core.DataOutput
{
	public class DerivedKeywordDetails : System.Web.UI.UserControl
	{
 		/// <summary>
 		/// All fields are filled by control ID. A name that no longer matches the markup leaves the
 		/// field null at Page_Load.
 		/// </summary>
 		protected EditBox ebDerivedKeywordName;
		protected EditBox ebDKDataType;
		protected EditBox ebDKDataTypeMoniker;
		protected EditBox ebDKCategory;
		protected Welririx.UI.Web.Controls.Grid grdRule;
		protected GroupArea gaRule;
		protected GroupArea GroupArea2;
		protected EditBox ebDerivedKeywordText;
		protected Welririx.UI.Web.Controls.Grid grdDKInUseOtherDerivedKeyword;
		protected GroupArea gaDKInUseOtherDerivedKeyword;
		protected TextTemplate ttCommentsLink;
		protected UserControlContainer uccComments;
		protected GroupArea gaComments;
		protected EditBox ebBaseKeyword;
		protected GroupArea gaDerivedKeywordInfo;
   
		#region Events

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

        /// <summary>
        /// Load is subscribed during Init so Page_Load runs when Load fires later in the same
        /// request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // The base call raises Init and must follow InitializeComponent.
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
