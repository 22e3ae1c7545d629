using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;

namespace Welririx.Core.DataOutput
{
	public class DerivedKeywordRuleSelect : Page
	{
		/// <summary>
		/// Each field takes the markup control with the same ID. Keep both names in step.
		/// </summary>
		protected NavigationBar nbSelectRuleForDerivedKeyword;
		protected Welririx.UI.Web.Controls.EditBox ebRuleName;
		protected Welririx.UI.Web.Controls.DropDownBox ddReturnDataType;
		protected Welririx.UI.Web.Controls.EditBox ebCategory;
		protected Welririx.UI.Web.Controls.DropDownBox ddFirstParameterDatatype;
		protected Welririx.UI.Web.Controls.GroupArea gaLookUpOption;
		protected Welririx.UI.Web.Controls.Grid grdRuleResult;
		protected Welririx.UI.Web.Controls.GroupArea gaLookUpResult;
		protected Welririx.UI.Web.Controls.Grid grdSelectedRuleParameter;
		protected Welririx.UI.Web.Controls.GroupArea gaSelectedRuleParameter;
		protected EditBox ebReturnMonikerDataType;
		protected EditBox ebParameterDataTypeMoniker;
		protected GroupArea GroupArea1;

		#region Event Handling

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

        /// <summary>
        /// Page_Load is private and is attached to Load in InitializeComponent. Init is the last
        /// point where that subscription still catches this request's Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // The base call raises Init for this page.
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
