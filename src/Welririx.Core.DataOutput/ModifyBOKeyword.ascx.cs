/*
 * Code-behind for ModifyBOKeyword. ASP.NET fills each protected field from the markup control with
 * the same ID, and nothing here reads or sets them.
 */
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    public class ModifyBOKeyword : System.Web.UI.UserControl
    {
        protected GridColumn gcKeywordName;
        protected GridColumn gcUsage;
        protected GroupArea gaComments;
        protected GridColumn gcKeywordKey;
        protected TextTemplate ttCommentsLink;
        protected UserControlContainer uccComments;
        protected GroupArea gaModifyPage;
        protected Grid grdDerivedKeywords;
        protected GroupArea gaDerivedKeywords;
        protected EditBox ebBusinessObjectProperty;
        protected EditBox ebKeywordName;
        protected Label lblHeading;
        protected GroupArea GroupArea1;
        protected GridColumn gcComments;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Attaches Page_Load to the Load event during Init, ahead of the base Init; Page_Load is
        /// empty, so loading does no work yet.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
