/*
 * Code-behind for RemoveCustomVariableKeyword. It declares boxes for the keyword name, variable
 * name, data type, value as string and comments, plus a grid of derived keywords.
 */
using Welririx.UI.Web.Controls;
using System.Web.UI.WebControls;

namespace Welririx.Core.DataOutput
{
    public class RemoveCustomVariableKeyword : System.Web.UI.UserControl
    {
        protected EditBox ebKeywordName;
        protected EditBox ebCVName;
        protected EditBox ebCVDataType;
        protected EditBox ebValueAsString;
        protected EditBox ebComments;
        /// <summary>
        /// Fully qualified to the standard web Label, because this file imports both the custom
        /// control namespace and System.Web.UI.WebControls.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblRemoveCVHeading;
        protected Grid grdCVInUseOtherDerivedKeyword;
        protected GroupArea gaCVInUseOtherDerivedKeyword;
        protected GroupArea GroupArea1;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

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
