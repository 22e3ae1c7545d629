using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core;

namespace Welririx.Core.DataOutput
{
	public class CreateCustomVariableKeyword : System.Web.UI.UserControl
	{
		/// <summary>
		/// Each field must match a control ID in the markup. The five drop-down items are filled
		/// the same way, so their count follows the markup.
		/// </summary>
		protected EditBox ebCVName;
		protected EditBox ebValueAsString;
		protected EditBox ebComments;
		protected DropDownBox ddDataType;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem1;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem2;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem3;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem4;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem5;
		protected System.Web.UI.WebControls.Label lblCVDetail;
		protected GroupArea GroupArea1;

		#region Events

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

        /// <summary>
        /// Page_Load is private and is attached to Load in InitializeComponent. Removing that call
        /// leaves the handler unattached here.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // Calling the base after InitializeComponent keeps the handler attached before Init is
            // raised.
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
