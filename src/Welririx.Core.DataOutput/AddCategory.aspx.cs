/*
 * A web page class with fields for a form, group box, navigation bar and edit box, plus an empty
 * load handler.
 */
using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;

namespace Welririx.Core.DataOutput
{
	public class AddCategory : Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm TableAddPage;
		protected GroupBox GroupBox1;
		protected NavigationBar NavigationBar;	
		protected EditBox ebCategory;


		/// <summary>
		/// Empty, so loading the page sets none of the fields above.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}


	}
}
