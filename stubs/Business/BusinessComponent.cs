// Stand-in for the Welririx platform (not the real platform): the business-component base
// and the component-collection base.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>Base of the business components: the user they work for, loading state and transactions.</summary>
    public abstract class BusinessComponent : IComponent
    {
        public ApplicationUser User { get; set; }

        public bool IsLoaded { get; protected set; }

        /// <summary>Loads the record whose key the component holds.</summary>
        public virtual Result LoadByKey()
        {
            return new Result(this, 1, ResultSeverity.Error, GetType().Name + " has no key to load by.");
        }

        /// <summary>Loads the record whose identifying values (a name) the component holds.</summary>
        public virtual Result LoadByID()
        {
            return new Result(this, 1, ResultSeverity.Error, GetType().Name + " has no id to load by.");
        }

        public virtual Result Clear()
        {
            IsLoaded = false;
            return Result.Success;
        }

        public Result BeginTransaction(string p_sName)
        {
            return DataStore.BeginTransaction(p_sName);
        }

        public Result CommitTransaction(string p_sName)
        {
            return DataStore.CommitTransaction(p_sName);
        }

        public Result RollBackTransaction(string p_sName)
        {
            return DataStore.RollBackTransaction(p_sName);
        }

        protected Result NoDataFound(string p_sWhat)
        {
            IsLoaded = false;
            return Result.NoDataFound(this, "No " + p_sWhat + " found.");
        }
    }

    /// <summary>Base of the component collections: a list of components that a load fills.</summary>
    public abstract class BusinessComponentCollection<T> : IComponentCollection, IEnumerable<T> where T : class
    {
        protected readonly List<T> m_items = new List<T>();

        public ApplicationUser User { get; set; }

        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>Most records a load reads; 0 for all.</summary>
        public int MaxCollectionRecords { get; set; }

        public object this[int p_iIndex]
        {
            get { return m_items[p_iIndex]; }
        }

        public virtual Result Clear()
        {
            m_items.Clear();
            return Result.Success;
        }

        public virtual Result Load()
        {
            return Load(new DBOperativeCollection());
        }

        public abstract Result Load(DBOperativeCollection p_dbOperatives);

        /// <summary>Replaces the items with those given, up to MaxCollectionRecords.</summary>
        protected Result Fill(IEnumerable<T> p_items)
        {
            m_items.Clear();
            foreach (T item in p_items)
            {
                if (MaxCollectionRecords > 0 && m_items.Count >= MaxCollectionRecords) break;
                m_items.Add(item);
            }
            return Result.Success;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }
}
