/*
 * Code-behind for ModifyDerivedKeyword. It declares the controls for the derived keyword's name,
 * base keyword, category and data type, its rules, the other derived keywords that use it, and
 * comments.
 */
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    public class ModifyDerivedKeyword : System.Web.UI.UserControl
    {
        protected EditBox ebDerivedKeywordName;
        protected EditBox ebDKDataTypeMoniker;
        protected GroupArea gaDerivedKeywordInfo;
        protected GroupArea gaRule;
        protected GroupArea GroupArea2;
        protected TextTemplate ttCommentsLink;
        protected UserControlContainer uccComments;
        protected EditBox ebBaseKeyword;
        protected EditBox ebCategory;
        protected DropDownBox ddDKDataType;
        protected GroupArea gaInUseOtherDerivedKeyword;
        protected Grid grdRule;
        protected Grid grdInUseOtherDerivedKeyword;
        protected EditBox edDerivedKeywordText;
        protected GroupArea gaComments;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Hooks the empty Page_Load to Load during Init; no field is given a value here.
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
