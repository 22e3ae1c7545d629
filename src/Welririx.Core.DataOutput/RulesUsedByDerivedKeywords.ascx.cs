/*
 * Code-behind for RulesUsedByDerivedKeywords. It shares most field names with RuleDetails and adds
 * a delete heading label and a grid of derived keywords in use, all bound from the markup.
 */
using Welririx.UI.Web.Controls;
using System;
using System.Web.UI.WebControls;

namespace Welririx.Core.DataOutput
{
    public class RulesUsedByDerivedKeywords : System.Web.UI.UserControl
    {
        protected EditBox ebRuleName;
        protected EditBox ebNameSpace;
        protected EditBox ebBusinessObject;
        protected EditBox ebMethod;
        protected DropDownBox ddbReturnDataType;
        protected EditBox ebCategory;
        protected GroupArea gaRule;
        protected Grid grdParameter;
        protected GroupArea gaParameter;
        protected TextTemplate ttCommentsLink;
        protected UserControlContainer uccRuleComments;
        protected GroupArea gaComments;
        protected Grid grdInUseOtherDerivedKeyword;
        protected GroupArea gaInUseOtherDerivedKeyword;
        /// <summary>
        /// Fully qualified to the standard web Label, since this file imports both
        /// System.Web.UI.WebControls and the custom control namespace.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblDeleteRuleHeading;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Attaches the empty Page_Load to Load during Init; the control sets no values itself.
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
