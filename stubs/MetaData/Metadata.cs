// Stand-in for the Welririx platform (not the real platform): the metadata of product
// families (namespaces) and business objects (business-component classes) of the site's
// assemblies: the Welririx ones under "Welririx." and the agency's under its name + ".".
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
    public interface IProductFamilyCollection
    {
        Result GetWelririxProductFamilies(ref DataTable p_dtProductFamilies);
        Result GetWelririxProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies);
        Result GetAgencyProductFamilies(string p_sAgency, out DataTable p_dtProductFamilies);
        Result GetAgencyProductFamilies(string p_sAgency, string p_sProductFamily, out DataTable p_dtProductFamilies);
    }

    public interface ITableCollection
    {
        Result GetWelririxBusinessObjects(string p_sProductFamily, ref DataTable p_dtBusinessObjects);
        Result GetAgencyBusinessObjects(string p_sAgency, string p_sProductFamily, out DataTable p_dtBusinessObjects);
    }

    /// <summary>The business objects of the site: public classes that are business components.</summary>
    public static class BusinessObjects
    {
        /// <summary>The class whose methods are the common rules: a library of rules, not a business object.</summary>
        private const string CommonRules = "Welririx.Core.DataOutput.KeywordRule";

        public static IEnumerable<Type> All
        {
            get
            {
                return ServerApplication.SiteAssemblies.SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                }).Where(t => t.IsClass && t.IsPublic && !t.IsAbstract && t.Namespace != null
                    && typeof(IComponent).IsAssignableFrom(t) && !typeof(IComponentCollection).IsAssignableFrom(t)
                    && t.FullName != CommonRules);
            }
        }

        /// <summary>Distinct namespaces under the prefix (strictly below it when it is a product family).</summary>
        public static DataTable ProductFamilies(string p_sUnder)
        {
            var table = new DataTable("ProductFamily");
            table.Columns.Add("PRODUCTFAMILY", typeof(string));
            foreach (string space in All.Select(t => t.Namespace).Where(n => n.StartsWith(p_sUnder)).Distinct().OrderBy(n => n))
                table.Rows.Add(space);
            return table;
        }

        public static DataTable Objects(string p_sProductFamily)
        {
            var table = new DataTable("Table");
            table.Columns.Add("BUSINESSOBJECT", typeof(string));
            foreach (string name in All.Where(t => t.Namespace == p_sProductFamily).Select(t => t.Name).Distinct().OrderBy(n => n))
                table.Rows.Add(name);
            return table;
        }
    }

    public class ProductFamilyCollection : IProductFamilyCollection
    {
        public Result GetWelririxProductFamilies(ref DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = BusinessObjects.ProductFamilies("Welririx.");
            return Result.Success;
        }

        public Result GetWelririxProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = BusinessObjects.ProductFamilies(p_sProductFamily + ".");
            return Result.Success;
        }

        public Result GetAgencyProductFamilies(string p_sAgency, out DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = BusinessObjects.ProductFamilies(p_sAgency + ".");
            return Result.Success;
        }

        public Result GetAgencyProductFamilies(string p_sAgency, string p_sProductFamily, out DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = BusinessObjects.ProductFamilies(p_sProductFamily + ".");
            return Result.Success;
        }
    }

    public class TableCollection : ITableCollection
    {
        public Result GetWelririxBusinessObjects(string p_sProductFamily, ref DataTable p_dtBusinessObjects)
        {
            p_dtBusinessObjects = BusinessObjects.Objects(p_sProductFamily);
            return Result.Success;
        }

        public Result GetAgencyBusinessObjects(string p_sAgency, string p_sProductFamily, out DataTable p_dtBusinessObjects)
        {
            p_dtBusinessObjects = BusinessObjects.Objects(p_sProductFamily);
            return Result.Success;
        }
    }
}
