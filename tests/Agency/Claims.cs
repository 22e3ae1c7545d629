using Welririx.Core.Business;

namespace Acme.Claims
{
    /// <summary>The agency's own rules for claims.</summary>
    public class KeywordRule : BusinessComponent
    {
        /// <summary>The claim number of a policy number.</summary>
        public string ClaimNumber(string policyNumber)
        {
            // A null policy number gives just "C-"; "P17" gives "C-P17".
            return "C-" + policyNumber;
        }
    }
}
