/*
 * Code-behind for ModifyAgencyKeyword. It declares the heading, name, property and moniker boxes,
 * the derived keyword grid and the comments container, which ASP.NET binds by ID from the markup.
 */
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    public class ModifyAgencyKeyword : System.Web.UI.UserControl
    {
        protected GroupArea gaModifyPage;
        protected GroupArea GroupArea1;
        protected Label lblHeading;
        protected EditBox ebKeywordName;
        protected EditBox ebBusinessObjectProperty;
        protected EditBox ebParentBOMoniker;
        protected GroupArea gaDerivedKeywords;
        protected Grid grdDerivedKeywords;
        protected GridColumn gcKeywordKey;
        protected GridColumn gcKeywordName;
        protected GridColumn gcUsage;
        protected GridColumn gcComments;
        protected GroupArea gaComments;
        protected UserControlContainer uccComments;

        /// <summary>
        /// The body is empty, and no OnInit here attaches it; it can only be wired by name through
        /// AutoEventWireup.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {

        }
    }
}
