using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// Page_Load is empty, so this page only wires its designer controls and the Load hook.
    /// </summary>
    public class ManageKeywordAndRule : Welririx.UI.Web.Controls.Page
    {
        #region Webform Designer generated code
        protected NavigationBar nbManageKeyword;
        protected UserControlContainer uccKeywordDetails;
        protected GroupBox gbRight;
        protected Tree trKeyword;
        protected GroupBox gbLeft;
        protected Splitter SplTreeAndKeywordDetailsSpliter;
        protected EditBox ebSearchKeyword;
        protected GroupBox gbSearchKeyword;

        private void Page_Load(object sender, System.EventArgs e)
        { }
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so the Load handler is attached before
            // the base page finishes its own initialization.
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
    }
}
