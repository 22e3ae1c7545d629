namespace Welririx.Core.DataOutput
{
    /// <summary>Data type of a keyword, a rule's return value or a rule parameter.</summary>
    public enum KeywordDataType
    {
        NotSet = 0,
        String,
        Int,
        Integer,
        Float,
        Double,
        Decimal,
        Bool,
        Char,
        DateTime,
        Date,
        Object,
        Child,
        ChildCollection,
        Alphanumeric,
        VarChar,
        SingleValue,
        None
    }

    /// <summary>Kind of a keyword, as stored in KeywordSetup.Type.</summary>
    public enum KeywordType
    {
        Variable = 1,
        BusinessObject = 2,
        Agency = 3,
        DerivedKeyword = 4
    }

    /// <summary>Kind of a keyword as the lookup names it; the same values as KeywordType.</summary>
    public enum KewordType
    {
        None = 0,
        CustomVariable = 1,
        BO = 2,
        Agency = 3,
        DerivedKeyword = 4
    }

    /// <summary>Result codes of the keyword and rule operations.</summary>
    public enum CxDKeywordResult : long
    {
        CANNOT_GET_METHODS = 6920001,
        CANNOT_FIND_INTERFACE = 6920002,
        CANNOT_CREATE_METHODS = 6920003,
        CANNOT_GET_INFORMATION = 6920004,
        CANNOT_FIND_CONTROL = 6920005
    }

    /// <summary>Result codes named after the message resources of the applet.</summary>
    public enum ResourceKeys : long
    {
        NullAppMetaObject = 6921001,
        AgencyKeywordLoadFailed,
        AgencyKeywordNull,
        ManageKeywordRuleNullAppControlValue,
        ManageKeywordRuleLoadFailed,
        ManageKeywordRuleNullAppComponent,
        ManageDerivedKeywordDKNull,
        ManageDerivedKeywordKeywordRuleNull,
        ManageKeywordRuleCollLoadFailed,
        ManageKeywordRuleDerivedRuleNull,
        ManageDerivedKeywordNullCtrl,
        ManageKeywordRuleNullAppCollection,
        ManageDerivedKeywordRuleParamColLoadFail,
        ManageDerivedKeywordRuleParamColNull
    }

    /// <summary>Result codes of the agency keyword operations.</summary>
    public enum ErrorNumber : long
    {
        NullObjectReference = 6923001,
        CriticalError,
        ExceptionOccurred,
        NullVariableAccess
    }

    /// <summary>Result codes of the derived keyword operations.</summary>
    public static class Error
    {
        public const long m_LNREQUIREDVARIABLE = 6924001;
        public const long m_LNNULLVARIABLE = 6924002;
        public const long m_UIREQUIRECONTROL = 6924003;
    }
}
