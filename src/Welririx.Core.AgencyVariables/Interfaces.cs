using System.Collections.Generic;
using Welririx.Core.Business;
using Welririx.Core.DataOutput;

namespace Welririx.Core.AgencyVariables
{
    /// <summary>Data type of an agency variable.</summary>
    public enum VariableType
    {
        UserValue = 0,
        String,
        Int,
        Float,
        DateTime
    }

    public interface IAgencyVariablesBase
    {
        int VariableKey { get; set; }
    }

    /// <summary>A variable of the agency; a custom variable once it has a keyword.</summary>
    public interface IAgencyVariables : IAgencyVariablesBase, IComponent
    {
        string Name { get; set; }
        VariableType Type { get; set; }
        string ValueAsString { get; set; }
        string Comments { get; set; }
        IKeywordSetup Keyword { get; }
        Result CreateAgencyVariable();
        Result UpdateAgencyVariable();
    }

    public interface IAgencyVariablesCollection : IComponentCollection
    {
        /// <summary>The agency variables that are not keywords yet.</summary>
        IEnumerable<IAgencyVariables> LoadNotDefinedAsKeywords();
    }
}
