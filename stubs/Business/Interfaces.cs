// Stand-in for the Welririx platform (not the real platform): what every business
// component and component collection offers.
using System.Collections;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IComponent
    {
        bool IsLoaded { get; }
        Result LoadByKey();
        Result LoadByID();
        Result Clear();
        Result BeginTransaction(string p_sName);
        Result CommitTransaction(string p_sName);
        Result RollBackTransaction(string p_sName);
    }

    public interface IComponentCollection : IEnumerable
    {
        int Count { get; }
        int MaxCollectionRecords { get; set; }
        Result Clear();
        Result Load();
        Result Load(DBOperativeCollection p_dbOperatives);
    }

    /// <summary>A component collection that fills controls (grids, trees).</summary>
    public interface IControlCollection : IComponentCollection
    {
    }
}
