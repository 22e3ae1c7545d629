// Stand-in for the Welririx platform (not the real platform): the "empty" values.
namespace Welririx.Core.Business
{
    public static class NullDefault
    {
        public const string StringDefault = "";
        public const int IntDefault = 0;
    }
}
