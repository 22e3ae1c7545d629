using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core;

namespace Welririx.Core.DataOutput
{
	public class AgencyKeywordComment : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;

		#region Events

		/// <summary>
		/// No InitializeComponent attaches this handler, so it runs only if the markup wires
		/// Page_Load by name.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

        #endregion

	}
}
