// Stand-in for the Welririx platform (not the real platform): the business-component base.
namespace Welririx.Core.Business
{
    /// <summary>Base of the business components: the user they work for.</summary>
    public abstract class BusinessComponent
    {
        public ApplicationUser User { get; set; }
    }
}
