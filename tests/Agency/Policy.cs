using Welririx.Core.Business;

namespace Acme.Policy
{
    /// <summary>An insurance policy of the agency.</summary>
    public class Policy : BusinessComponent
    {
        /// <summary>The number printed on the policy.</summary>
        public string PolicyNumber { get; set; }

        /// <summary>The yearly premium.</summary>
        public decimal Premium { get; set; }

        /// <summary>The yearly premium with the agency's fee added.</summary>
        public decimal PremiumWithFee(decimal fee)
        {
            // Decimal addition throws OverflowException rather than wrapping when the sum exceeds
            // decimal's range.
            return Premium + fee;
        }

        /// <summary>An amount written with two decimals.</summary>
        public string AmountText(decimal amount)
        {
            // Rounds to two places and uses the current culture's decimal separator, so 12.5 gives
            // "12.50" only where that separator is a point.
            return amount.ToString("0.00");
        }
    }
}
