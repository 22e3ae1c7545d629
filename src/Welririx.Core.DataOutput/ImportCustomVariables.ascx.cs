using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
	/// <summary>
	/// User control that lists the custom variables to import.
	/// </summary>
    public class ImportCustomVariables : System.Web.UI.UserControl
    {
        #region UI Controls
        /// <summary>
        /// ASP.NET fills these protected fields from the server controls whose IDs match their
        /// names in the markup. Renaming a field or an ID on one side only leaves that field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label lblCVClearAll;
        protected Welririx.UI.Web.Controls.Label lblCVSelectAll;
        protected Grid grdCustomVariable;
        protected GroupArea gaCustomVariable;
        protected Welririx.UI.Web.Controls.Label lblCVHeading;
        protected TextTemplate ttCustomVariable;
        protected GroupArea gaDisplayError;
        protected Welririx.UI.Web.Controls.Label lblErrorDisplay;
        protected GroupBox gbDisplayErrors;
        /// <summary>
        /// This field name must stay spelled exactly as the control ID in the markup.
        /// </summary>
        protected TextTemplate ttCreateCustomVaraibles;
        protected GroupArea gaAddCustomVariable;

        #endregion 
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
            // Page_Load is subscribed to Load first, so the handler is in place before Load is
            // raised. The base call still raises Init for any other subscribers.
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
    }//End of class ImportCustomVariables
}//End of namespace Welririx.Core.DataOutput
