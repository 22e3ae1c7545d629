/*
 * Code-behind for ModifyNotUsedDerivedKeyword. It declares the same field names as
 * ModifyDerivedKeyword, and ASP.NET assigns each one from the markup control with its ID.
 */
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    public class ModifyNotUsedDerivedKeyword : System.Web.UI.UserControl
    {
        protected EditBox ebDerivedKeywordName;
        protected EditBox ebBaseKeyword;
        protected EditBox ebDKDataTypeMoniker;
        protected EditBox ebCategory;
        protected DropDownBox ddDKDataType;
        protected GroupArea gaDerivedKeywordInfo;
        protected Grid grdRule;
        protected GroupArea gaRule;
        protected EditBox edDerivedKeywordText;
        protected GroupArea GroupArea2;
        protected Grid grdInUseOtherDerivedKeyword;
        protected GroupArea gaInUseOtherDerivedKeyword;
        protected TextTemplate ttCommentsLink;
        protected UserControlContainer uccComments;
        protected GroupArea gaComments;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Attaches the empty Page_Load to Load during Init, so the control runs no code of its own
        /// when it loads.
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
