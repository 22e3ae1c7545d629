/*
 * Declares the contracts of the keyword model: keywords; business-object and agency keywords that
 * each wrap a keyword; rules with their parameters; and derived keywords, whose rules carry a
 * value for each parameter. Each item interface has a matching collection interface, and the small
 * base interfaces carry only the integer key. On the rule side, KeywordRule,
 * KeywordRuleCollection, RuleParameter and RuleParameterCollection are the implementations.
 * Several collection Load methods read by a key property that must be set first, such as Rule or
 * RuleKey.
 */
using System.Collections;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>A keyword: a custom variable, a business-object or agency property, or a derived keyword.</summary>
    public interface IKeywordSetup : IComponent
    {
        /// <summary>
        /// KeywordKey identifies the keyword itself. DetailsKey points at the row that the keyword
        /// describes.
        /// </summary>
        int KeywordKey { get; set; }
        string Name { get; set; }
        KeywordDataType DataType { get; set; }
        /// <summary>
        /// Type uses KewordType, not KeywordType. A custom variable's keyword has CustomVariable
        /// here.
        /// </summary>
        KewordType Type { get; set; }
        /// <summary>
        /// For a custom variable this holds the VariableKey, and AgencyVariables finds the keyword
        /// by it.
        /// </summary>
        int DetailsKey { get; set; }
        string Comments { get; set; }
        string DataTypeMoniker { get; set; }

        /// <summary>The rules of derived keywords that take this keyword as their base keyword.</summary>
        IDerivedKeywordRuleCollection UseAsDerivedKeywordParameter { get; }

        /// <summary>
        /// CreateAgencyVariable calls AddKeyword after setting Name, Type, DetailsKey, DataType and
        /// Comments, and rolls back when the result is not a success.
        /// </summary>
        Result AddKeyword();
        Result UpdateKeyword();
        Result Delete();
    }

    public interface IKeywordSetupCollection : IControlCollection
    {
        /// <summary>The keywords of the custom variables.</summary>
        IKeywordSetupCollection AgencyVariables { get; }

        /// <summary>
        /// Being an out parameter, the DataSet must be assigned by the implementation on every
        /// return.
        /// </summary>
        Result SearchKeyword(string p_sText, out DataSet p_dsKeywords);
        /// <summary>
        /// Being a ref parameter, the caller passes an assigned variable, which the method may
        /// replace.
        /// </summary>
        Result GetKeywords(DBOperativeCollection p_dbOperatives, ref DataSet p_dsKeywords);
    }

    public interface IBOKeywordBase
    {
        int BOKeywordKey { get; set; }
    }

    /// <summary>A keyword that names a property of a business object of the product.</summary>
    public interface IBOKeyword : IBOKeywordBase, IComponent
    {
        string ProductFamily { get; set; }
        string BusinessObject { get; set; }
        string Property { get; set; }
        IKeywordSetup Keyword { get; }
        /// <summary>
        /// With ref the caller must pass an assigned variable, which may be null. Compare
        /// CreateAgencyKeywords below, where out makes the implementation assign the list.
        /// </summary>
        Result CreateBOKeywords(DataTable p_dtProperties, ref ArrayList p_alErrors);
        Result ModifyBOKeyword();
        Result RemoveBOKeyword();
    }

    public interface IBOKeywordCollection : IComponentCollection
    {
        /// <summary>
        /// The indexer returns object, so callers cast the item to its interface.
        /// </summary>
        object this[int p_iIndex] { get; }
        Result LoadAllBOProperties();
        Result LoadBOKeywords(string p_sProductFamily, string p_sBusinessObject);
        Result LoadBOKeywordsByProductFamily(string p_sProductFamily);
        /// <summary>
        /// This overload also hands back a table through ref.
        /// </summary>
        Result LoadBOKeywordsByProductFamily(string p_sProductFamily, ref DataTable p_dtBusinessObjects);
        Result LoadDistictBOProductFamilies(ref DataTable p_dtProductFamilies);
        Result LoadDistictBOProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies);
    }

    public interface IAgencyKeywordBase
    {
        int AgencyKeywordKey { get; set; }
    }

    /// <summary>A keyword that names a property of one of the agency's business objects.</summary>
    public interface IAgencyKeyword : IAgencyKeywordBase, IComponent
    {
        string ProductFamily { get; set; }
        string AgencyObject { get; set; }
        string Property { get; set; }
        IKeywordSetup Keyword { get; }
        /// <summary>
        /// The out list is always assigned by the implementation, even when the call fails.
        /// </summary>
        Result CreateAgencyKeywords(DataTable p_dtProperties, out ArrayList p_alErrors);
        Result ModifyAgencyKeyword();
        Result RemoveAgencyKeyword();
    }

    public interface IAgencyKeywordCollection : IComponentCollection
    {
        Result LoadAllAgencyKeywords();
        Result LoadAgencyKeywords(string p_sProductFamily, string p_sAgencyObject);
        Result LoadAgencyKeywordsByProductFamily(string p_sProductFamily);
        Result LoadAgencyKeywordsByProductFamily(string p_sProductFamily, out DataTable p_dtAgencyObjects);
        Result LoadDistictAgencyProductFamilies(out DataTable p_dtProductFamilies);
        Result LoadDistictAgencyProductFamilies(string p_sProductFamily, out DataTable p_dtProductFamilies);
    }

    public interface IKeywordRuleBase
    {
        int RuleKey { get; set; }
    }

    /// <summary>A rule: a method of a business object that derived keywords call.</summary>
    public interface IKeywordRule : IKeywordRuleBase, IComponent
    {
        string Name { get; set; }
        string Signature { get; set; }
        string ProductFamily { get; set; }
        string BusinessObject { get; set; }
        string Category { get; set; }
        /// <summary>
        /// Method and InvokeMoniker are read-only. KeywordRule derives Method from Name, and
        /// InvokeMoniker from ProductFamily and BusinessObject.
        /// </summary>
        string Method { get; }
        string InvokeMoniker { get; }
        KeywordDataType DataType { get; set; }
        string Comments { get; set; }
        IRuleParameterCollection RuleParameters { get; }

        /// <summary>The rules of derived keywords that call this rule.</summary>
        IDerivedKeywordRuleCollection UsedByDerivedKeywords { get; }

        /// <summary>
        /// KeywordRule joins the two tables on gcKey. Methods it refuses go into the errors list,
        /// and the call itself still returns success.
        /// </summary>
        Result CreateBOMethods(DataTable p_dtMethods, DataTable p_dtParameters, ref ArrayList p_alErrors);
        Result CreateRule();
        /// <summary>
        /// Takes the keys of parameters removed by the caller. KeywordRule deletes their rows and
        /// updates or inserts the parameters that remain.
        /// </summary>
        Result ModifyRule(ArrayList p_alDeletedParameterKeys);
        Result RemoveRule();
    }

    public interface IKeywordRuleCollection : IControlCollection
    {
        /// <summary>
        /// KeywordRuleCollection.Load reads only the rule with this key.
        /// </summary>
        int RuleKey { get; set; }
        Result LoadAllRules();
        Result LoadRulesByProductFamily(string p_sProductFamily);
        Result LoadBORules(string p_sProductFamily, string p_sBusinessObject);
        /// <summary>
        /// The two types are KeywordDataType values passed as integers.
        /// </summary>
        Result LoadRules(int p_iReturnType, int p_iFirstParameterType, string p_sCategory, string p_sName);
        Result LoadRuleCategories(string p_sProductFamily, string p_sBusinessObject, ref DataTable p_dtCategories);
        Result LoadRuleNextLevelProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies);
        Result LoadRuleObjects(string p_sProductFamily, ref DataTable p_dtBusinessObjects);
        Result SearchRule(string p_sText, out DataSet p_dsRules);
    }

    /// <summary>A parameter of a rule.</summary>
    public interface IRuleParameter : IComponent
    {
        int RuleParameterKey { get; set; }
        /// <summary>
        /// Rule is read-only. RuleParameter builds it lazily from the rule key stored on its row.
        /// </summary>
        IKeywordRule Rule { get; }
        string DisplayName { get; set; }
        KeywordDataType DataType { get; set; }
        string DataTypeMoniker { get; set; }
        /// <summary>
        /// Order sorts a rule's parameters. LoadRules treats the parameter with the lowest Order as
        /// the first one.
        /// </summary>
        int Order { get; set; }
        string Comments { get; set; }
    }

    public interface IRuleParameterCollection : IComponentCollection
    {
        /// <summary>The key of the rule whose parameters Load reads.</summary>
        int Rule { get; set; }
        object this[int p_iIndex] { get; }
        /// <summary>
        /// RuleParameterCollection appends without any check. ModifyRule rejects blank or repeated
        /// display names later.
        /// </summary>
        Result Add(IRuleParameter p_objParameter);
    }

    public interface IDerivedKeywordBase
    {
        int DerivedKeywordKey { get; set; }
    }

    /// <summary>A keyword whose value is its base keyword passed through a chain of rules.</summary>
    public interface IDerivedKeyword : IDerivedKeywordBase, IComponent
    {
        string Category { get; set; }
        string Usage { get; set; }
        IKeywordSetup Keyword { get; }
        IDerivedKeywordRuleCollection DerivedKeywordRules { get; }
        Result LoadRulesInExecutionOrder();
        Result CreateDerivedKeyword(string p_sName);
        Result ModifyDerivedKeyword(ArrayList p_alDeletedRules, ArrayList p_alEditedRules, string p_sName);
        Result RemoveDerivedKeyword();
    }

    public interface IDerivedKeywordCollection : IComponentCollection
    {
        Result GetDerivedKeywordCategory(out DataSet p_dsCategories);
        Result LoadDerivedKeywords(string p_sCategory);
    }

    /// <summary>One rule of a derived keyword's chain.</summary>
    public interface IDerivedKeywordRule : IComponent
    {
        int DerivedKeywordRuleKey { get; set; }
        IDerivedKeyword DerivedKeyword { get; }
        IKeywordRule Rule { get; }
        int Order { get; set; }
        string Signature { get; set; }
        string Usage { get; set; }
        IDerivedKeywordRuleParameterValueCollection DerivedKeywordRuleParameterValues { get; }
        Result LoadParametersInOrder();
    }

    public interface IDerivedKeywordRuleCollection : IComponentCollection, ICollection
    {
        /// <summary>The key of the rule whose uses Load reads.</summary>
        int Rule { get; set; }
        /// <summary>
        /// The new keyword hides the Count inherited from ICollection, so Count on this interface
        /// resolves to this member. RemoveRule uses it to see whether a rule is still called.
        /// </summary>
        new int Count { get; }
        object this[int p_iIndex] { get; }
        Result Add(IDerivedKeywordRule p_objRule);
    }

    /// <summary>The value of one parameter of a derived keyword's rule.</summary>
    public interface IDerivedKeywordRuleParameterValue : IComponent
    {
        int DERIVEDKEYWORDRULEPARAMETEKey { get; set; }
        IDerivedKeywordRule DerivedKeywordRule { get; }
        IRuleParameter RuleParameter { get; }
        /// <summary>
        /// BaseKeyword can be set, while BaseKeywordInterface is read-only.
        /// </summary>
        IKeywordSetup BaseKeyword { get; set; }
        IKeywordSetup BaseKeywordInterface { get; }
        string Value { get; set; }
    }

    public interface IDerivedKeywordRuleParameterValueCollection : IComponentCollection
    {
        object this[int p_iIndex] { get; }
        Result Add(IDerivedKeywordRuleParameterValue p_objValue);
    }
}
