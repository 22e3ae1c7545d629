/*
 * Code-behind for RuleDetails. It declares the controls for a rule's name, namespace, business
 * object, method, category and return data type, a parameter grid, a derived keyword grid and rule
 * comments. Only the Load wiring runs code.
 */
using Welririx.UI.Web.Controls;
using System;
namespace Welririx.Core.DataOutput
{
    public class RuleDetails : System.Web.UI.UserControl
    {
        protected GridColumn gcKey;
        protected GroupArea gaParameter;
        protected EditBox ebRuleName;
        protected EditBox ebNameSpace;
        protected EditBox ebBusinessObject;
        protected EditBox ebMethod;
        protected Grid grdParameter;
        protected DropDownBox ddbReturnDataType;
        protected Grid grdDerivedKeyword;
        protected GroupArea gaDerivedKeyword;
        protected GroupArea gaRule;
        protected GroupArea gaComments;
        protected TextTemplate ttCommentsLink;
        protected UserControlContainer uccRuleComments;
        protected GridColumn gcRuleParametrKey;
        protected EditBox ebCategory;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Hooks the empty Page_Load to Load during Init, before the base Init runs.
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
