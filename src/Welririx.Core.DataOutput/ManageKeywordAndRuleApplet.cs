using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;


using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.CXD;
using Welririx.MetaData;
using Welririx.Core.DataOutput;
using Welririx.Core.AgencyVariables;
using Welririx.UI.Web;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// This is the parent applet to manage keywords and rules
    /// 
    /// Derived Keyword and Keyword Rule Handling
    /// -----------------------------------------
    /// Below explanation depicts Derived keywords
    /// Derived Keyword is associated with rules. Once the rule is associated, user can click on the 'Modify'
    /// to edit parameters for the rule.
    /// In this applet used two data tables and one datasets to handle the controls,
    ///     -   dtKeyRuleNavigationEntry, is used to hold the complete information in the similar kind of structure...
    ///         ...as used in CXD in Core datbase
    ///     -   dtParameterDetails, is used to hold parameters associated with keywords
    ///         ...the trick here for this is once parameter grid is edited and clicked on save, function
    ///         ...'InformationToDataTable()' will keep the list of recently changed values in hidden controls
    ///         ...of a marker table, and copy all values into this table in all its beauty...
    ///         ...dataset 'dsParametersDetail' is used for self joins for performance imporvements as we have
    ///         ...so many rules in the designs there were each of them have almost 4 or 5 parameters and on an
    ///         ...average of 4 or 6 drilldowns, the complexity for the data validations will be huge if we do not
    ///         ...use self joins between the tables
    ///         Use of export paramemeters after selection of derived keyword, this will allow to keep the track to the
    ///         ...Exact Data Type instead of generic data type via rules and after doing the same, need to show only
    ///         ...Entries belonging to this data type in rule pop up
    ///     -   dtRuleDetails, is used to hold the data against rules
    /// 
    /// Namespaces used for Derived Keyword and Keyword Rule Handling
    ///     -   Welririx.Core.DataOutput;
    ///     -   Welririx.Core.DataOutput.RuleHandler;
    /// 
    /// Steps to add new rule
    /// 1) KeywordRule.xml, add in rule with rule name a function name and paramemters associated to it,...
    ///    ...the major problem on this is it keeps the information on the rule name and function name is same.
    ///    ...but the parameters if many fold changes happen, simply duplicate the functions and rules monikers.
    /// 2) RuleCollection.xml, add in the monikers for newly added rule (the rule subsystem is same for custom and
    ///    ...other implementation also, no need for a custom subsystem)
    /// 3) Build KeywordRule.xml for WelririxCore.WelririxCoreWeb.WelririxCoreQuery project (be careful for AOB)
    /// 4) Ur done (u dont need any changes to management applet at all)
    /// 
    /// using function attributes, MANDATORY functions will be inheriting from [AllowableMethod], CUSTOM functions...
    /// ...are for inheriting [AllowableCustomMethod]
    /// 
    /// Derived Keyword and Keyword Rule (and few more) handling in the applet happens in the following workflow
    /// Derived Keywords change
    ///     0) By default the CXD writer will be instantiated (in case of writing to CXD)
    ///     1) Load derived keyword details based on selection in the tree - 'LoadDerivedKeywordDetail()'
    /// 
    /// User can now add new rules to the existing (added) derived keyword, for that workflow will be,
    /// Rule modification in derived keyword workflow, these triggers based required on change in rules/parameters
    ///     A. User starts modification by clicking 'AddRule' button, complete table of rules will be queried
    ///        to be shown in popup
    ///     B. On selection of rule, return parameters of rule will be converted to the data table, for editing...
    ///        ...purpose and mapped with corresponding group
    ///     C. When user marks entry as complete it will get back to the derived keyword detail page and rule...
    ///        ...will be updated
    ///     D. When user clicks 'OK' on the 'AddRuleSummary' page, to save it to back to the xml, the method 'CollectAllRule'
    ///        ...will get details from the UI controls and will create node against <KeyywordRuleNavigationEntry> and
    ///        ...add back to the database
    ///    E. Error Handling - Just in case if user made an error, he can still test and save it or cancel the entire thing
    ///        1) On click of 'CancelButton', it will call the 'CancelRuleAndParameterChanges' and it will reset...
    ///           ...all the temp variable and XML doc and 'InformationToData'
    ///        2) On click of 'SaveButton', it will query database for constraints, if there are constraints it will
    ///           ...flag that error with error done marker
    /// 
    /// For issues and modfications for rule, please refere 'FillRuleDetailsBasedOnControl'
    /// </summary>
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        #region public methods

        #region Protected Variables

        #region CompList
        private const string m_BOKEYWORD = "BOKeyword";
        private const string m_BOKEYWORDCOLLECTION = "BOKeywordCollection";
        private const string m_RULE = "KeywordRule";
        private const string m_RULECOLLECTION = "RuleCollection";                                          
        private const string m_RULEPARAMETER = "RuleParameter";
        private const string m_RULEPARAMETERCOLLECTION = "RuleParameterCollection";
        private const string m_DERIVEDKEYWORD = "DerivedKeyword";
        private const string m_DERIVEDKEYWORDCOLLECTION = "DerivedKeywordCollection";
        private const string m_DERIVEDKEYWORDRULE = "DerivedKeywordRule";
        private const string m_DERIVEDKEYWORDRULECOLLECTION = "DerivedKeywordRuleCollection";
        private const string m_DERIVEDKEYWORDRULEPARAMETERVALUE = "DerivedKeywordRuleParameterValue";
        private const string m_CUSTOMVARIABLE = "AgencyVariables";
        private const string m_CUSTOMVARAIBLECOLLECTION = "CustomVariableCollection";
        private const string m_KEYWORD = "Keyword";
        private const string m_KEYWORDCOLLECTION = "KeywordCollection";
        private const string m_AGENCYKEYWORD = "AgencyKeyword";
        private const string m_AGENCYKEYWORDCOLLECTION = "AgencyKeywordCollection";
        /// <summary>
        /// Monikers are full type names passed to NewComponent. The short names above are the keys
        /// under which those components are stored in CompList.
        /// </summary>
        private const string m_BOKEYWORDMoniker = "Welririx.Core.DataOutput.BOKeyword";
        private const string m_BOKEYWORDCOLLECTIONMoniker = "Welririx.Core.DataOutput.BOKeywordCollection";
        private const string m_AGENCYKEYWORDMoniker = "Welririx.Core.DataOutput.AgencyKeyword";
        private const string m_AGENCYKEYWORDCOLLECTIONMoniker = "Welririx.Core.DataOutput.AgencyKeywordCollection";
        private const string m_RULEMoniker = "Welririx.Core.DataOutput.KeywordRule";
        private const string m_RULECOLLECTIONMoniker = "Welririx.Core.DataOutput.KeywordRuleCollection";
        private const string m_RULEPARAMETERMoniker = "Welririx.Core.DataOutput.RuleParameter";
        private const string m_RULEPARAMETERCOLLECTIONMoniker = "Welririx.Core.DataOutput.RuleParameterCollection";
        private const string m_DERIVEDKEYWORDMoniker = "Welririx.Core.DataOutput.DerivedKeyword";
        private const string m_DERIVEDKEYWORDCOLLECTIONMoniker = "Welririx.Core.DataOutput.DerivedKeywordCollection";
        private const string m_DERIVEDKEYWORDRULEMoniker = "Welririx.Core.DataOutput.DerivedKeywordRule";
        private const string m_DERIVEDKEYWORDRULECOLLECTIONMoniker = "Welririx.Core.DataOutput.DerivedKeywordRuleCollection";
        private const string m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker = "Welririx.Core.DataOutput.DerivedKeywordRuleParameterValue";
        private const string m_CUSTOMVARIABLESMoniker = "Welririx.Core.AgencyVariables.AgencyVariables";
        private const string m_CUSTOMVARIABLECOLLECTIONMoniker = "Welririx.Core.AgencyVariables.AgencyVariablesCollection";
        private const string m_KEYWORDMoniker = "Welririx.Core.DataOutput.KeywordSetup";
        private const string m_KEYWORDCOLLECTIONMoniker = "Welririx.Core.DataOutput.KeywordSetupCollection";
        private const string m_PRODUCTFAMILYMoniker = "Welririx.MetaData.ProductFamily";
        private const string m_PRODUCTFAMILYCOLLECTIONMoniker = "Welririx.MetaData.ProductFamilyCollection";
        private const string m_TABLEMoniker = "Welririx.MetaData.Table";
        private const string m_TABLECOLLECTIONMoniker = "Welririx.MetaData.TableCollection";
        private const string m_LOOKUPBASEKEYWORDApplet = "Welririx.Core.DataOutput.LookupKeywordApplet";
        #endregion
                
        #region State variable Names
        /// <summary>
        /// These are state key names. CleanUpStateSettings clears every key listed here, so a new
        /// key belongs there too.
        /// </summary>
        private const string m_SVCurrentMode = "CurrentMode"; // RightClick/LeftClick
        private const string m_SVOperationMode = "OperationMode";//"Add/Modify/Delete
        private const string m_SVPageMode = "PageMode";//"Create/Modify/View/Debug/Edit
        private const string m_SVCurrentPage = "CurrentPage"; //ManageKeyword/DerivedKeyword/RuleHandler/AddCategory
        private const string m_SVNodeId = "SaveNodeId";
        private const string m_SVXmlDoc = "XmlDataInDom";
        private const string m_SVKeywordNodeId = "KeywordNodeId";
        private const string m_SVIsMsgPopUpOnChange = "IsMsgPopUpOnChange";
        private const string m_SVRuleOperation = "RuleOperation";
        private const string m_SVDeletedRule = "DeletedRule";
        private const string m_SVEditedRule = "EditedRule";
        private const string m_SVRuleIdentity = "RuleIdentity";
        private const string m_SVarrDeletedRuleParameterKey = "arrDeletedRuleParameterKey";
        private const string m_SVParameterGridRowIndex = "ParameterGridRowIndex";
        private const string m_SVDTDerivedRule = "DerivedRule";
        private const string m_SVDTDerivedRuleParameter = "DerivedRuleParameter";
        private const string m_SVDerivedKeywordOperation = "DerivedKeywordOperation";
        private const string m_SVModifiedRuleID = "ModifiedRuleID";
        private const string m_SVForImport = "ForImport";
        #endregion

        #region AppletUrl
        private const string m_ManageKeywordPageURL = "ManageKeywordAndRule.aspx";
        #endregion

        #region UserControls
        private const string m_PAGEBLANKControl = "ManageKeywordBlank.ascx";
        private const string m_BOKEYWORDDETAILSControl = "BOKeywordDetails.ascx";
        private const string m_MODIFYBOKEYWORDSControl = "ModifyBOKeyword.ascx";
        private const string m_KEYWORDCOMMENTControl = "KeywordComment.ascx";
        private const string m_AGENCYKEYWORDDETAILSControl = "AgencyKeywordDetails.ascx";
        private const string m_MODIFYAGENCYKEYWORDSControl = "ModifyAgencyKeyword.ascx";
        private const string m_AGENCYKEYWORDCOMMENTControl = "AgencyKeywordComment.ascx";
        private const string m_IMPORTKEYWORDRULEControl = "ImportKeywordAndRule.ascx";
        private const string m_RULEDETAILSControl = "RuleDetails.ascx";
        private const string m_RULECOMMENTControl = "RuleComment.ascx";
        private const string m_IMPORTCUSTOMVARIABLESControl = "ImportCustomVariables.ascx";
        private const string m_CUSTOMVARIABLEKEYWORDDETAILSControl = "CustomVariableKeywordDetails.ascx";
        private const string m_CREATECUSTOMVARIABLEKEYWORDControl = "CreateCustomVariableKeyword.ascx";
        private const string m_MODIFYCUSTOMVARIABLEKEYWORDControl = "ModifyCustomVariableKeyword.ascx";
        private const string m_MODIFYUSEDCUSTOMVARIABLEKEYWORDControl = "ModifyUsedCustomVariableKeyword.ascx";
        private const string m_REMOVECUSTOMVARIABLEKEYWORDControl = "RemoveCustomVariableKeyword.ascx";
        private const string m_DERIVEDKEYWORDDETAILSControl = "DerivedKeywordDetails.ascx";
        private const string m_CREATEDERIVEDKEYWORDControl = "CreateDerivedKeyword.ascx";
        private const string m_MODIFYDERIVEDKEYWORDControl = "ModifyDerivedKeyword.ascx";
        private const string m_MODIFYNOTUSEDDERIVEDKEYWORDControl = "ModifyNotUsedDerivedKeyword.ascx";
        private const string m_REMOVEDERIVEDKEYWORDControl = "RemoveDerivedKeyword.ascx";
        private const string m_RULESUSEDBYDERIVEDKEYWORDSControl = "RulesUsedByDerivedKeywords.ascx";
        private const string m_DERIVEDKEYWORDCOMMENTControl = "DerivedKeywordComment.ascx";
        private const string m_DERIVEDKEYWORDRULESELECTPage = "DerivedKeywordRuleSelect.aspx";
        private const string m_ADDCATEGORYPage = "AddCategory.aspx";
        private const string m_KEYWORDTree = "trKeyword";
        private const string m_KEYWORDNEWTree = "trNewKeyword";
        private const string m_RIGHTPAGEUcc = "uccKeywordDetails";
        private const string m_KEYWORDNavigationBar = "nbManageKeyword";
        #endregion

        #region commandbuttons	 
        private const string m_SAVEButton = "btnSave";
        private const string m_CANCELButton = "btnCancel";
        private const string m_SEARCHButton = "btnSearch";
        private const string m_CLEARButton = "btnClear";
        #endregion	   		 		 		

        #region label
        private const string m_DISPLAYERRORLabel = "lblErrorDisplay";
        private const string m_DISPLAYERRORGroupBox = "gbDisplayErrors";
        private const string m_HEADINGLabel = "lblHeading";
        private const string m_CREATEKEYWORDSLabel = "lblCreateKeywords";
        #endregion

        #region textbox
        private const string m_PROPERTYTextTemplate = "ttProperty";
        #endregion
	   
        #region datagrid constants
        private const string m_DERIVEDKEYWORDGrid = "grdDerivedKeywords";
        #endregion            

        #region comments
        private const string m_ADDVIEWCOMMENTLabel = "lblAddViewComments";
        private const string m_COMMENTUcc = "uccComments";
        private const string m_HTMLComments = "HTMLComments";
        #endregion

        #region Search
        private const string m_SEARCHKEYWORDEditBox = "ebSearchKeyword";
        #endregion	    

        #region Method              
        private const string m_METHODGrid = "grdMethod";
        private const string m_METHODHEADINGLabel = "lblMethodHeading";
        private const string m_VIEW = "VIEW";
        #endregion

        #region Parameter
        private const string m_PARAMETERGrid = "grdParameter";
        private const string m_DDBReturnDataType = "ddbReturnDataType";
        #endregion

        #region DerivedKeyword
        /// <summary>
        /// TextBox to leave a category name
        /// </summary>
        private const string m_EBCategory = "ebCategory";		
        private const string m_GADerivedKeyword = "gaDerivedKeyword";
        private const string m_ID_grdDerivedKeyword = "grdDerivedKeyword";
        private const string m_ID_lblAddViewComments = "lblAddViewComments";
        private const string m_MODIFY = "MODIFY";
        private const string m_ADD = "Add";

        private const string m_ID_RuleComments = "RuleComments";
        private const string m_ID_uccRuleComments = "uccRuleComments";

        private const string m_GAInUseDerivedKeyword = "gaInUseOtherDerivedKeyword";
        private const string m_GACVInUseDerivedKeyword = "gaCVInUseOtherDerivedKeyword";
        private const string m_InUseDerivedKeywordGrid = "grdInUseOtherDerivedKeyword";
        private const string m_CVInUseDerivedKeywordGrid = "grdCVInUseOtherDerivedKeyword";
        #endregion

        #region Custom Variables
        private const string m_CUSTOMVARIABLEGrid = "grdCustomVariable";
        private const string m_CVHEADINGLabel = "lblCVHeading";
        private const string m_CVREMOVEHEADINGLabel = "lblRemoveCVHeading";
        #endregion

        #region HIDE VIEW COMMENTS
        private const string m_HIDEVIEWComments = "lblHideViewComments";
        #endregion

        #region for Import
        private const string m_FORImportCheckBox = "chkForImport";
        #endregion
        
        #region BOKeyword
        private const string m_BOHEADINGLabel = "lblBOHeading";
        private const string m_BOPropertyGrid = "grdBOProperty";
        #endregion

        #region rule
        private const string m_RULEHEADINGLabel = "lblRuleHeading";
        private const string m_BOMETHODGrid = "grdBOMethod";
        #endregion

        #region constants
        private const int m_SELECTRULEPAGE_HEIGHT = 650;
        private const int m_SELECTRULEPAGE_WIDTH = 980;
        #endregion
        #endregion

        #region Private Variables
        /// <summary>
        /// These are node id type codes, each the first delimiter-separated segment of a tree node
        /// id. The expand handlers switch on them, so they must stay distinct. They must also stay
        /// five characters long, so the StartsWith tests in the node builders cannot match one code
        /// at the start of another.
        /// </summary>
        private const string m_KeywordId = "KXXXX";
        private const string m_CustomVariableId = "KCXXX";
        private const string m_CustomVariablesNodeId = "KCXXK";
        private const string m_BOKeywordId = "KBXXX";
        private const string m_BOKeywordPFId = "KBPXX";
        private const string m_BOKeywordBOId = "KBPBX";
        private const string m_BOKeywordNodeId = "KBPBK";
        private const string m_AgencyKeywordId = "KAXXX";
        private const string m_AgencyKeywordPFId = "KAPXX";
        private const string m_AgencyKeywordBOId = "KAPBX";
        private const string m_AgencyKeywordNodeId = "KAPBK";
        private const string m_DerivedKeywordId = "KDXXX";
        private const string m_DerivedKeywordCategoryId = "KDCXX";
        private const string m_DerivedKeywordNodeId = "KDCXK";
        private const string m_RuleId = "RXXXX";
        private const string m_CommonRuleId = "RCXXX";
        private const string m_CommonRuleCategoryId = "RCPBC";
        private const string m_CommonRuleNodeId = "RCPBK";
        private const string m_BORuleId = "RBXXX";
        private const string m_BORulePFId = "RBPXX";
        private const string m_BORuleBOId = "RBPBX";
        private const string m_BORuleCategoryId = "RBPBC";
        private const string m_BORuleNodeId = "RBPBK";
        private const string m_AgencyRuleId = "RAXXX";
        private const string m_AgencyRulePFId = "RAPXX";
        private const string m_AgencyRuleBOId = "RAPBX";
        private const string m_AgencyRuleCategoryId = "RAPBC";
        private const string m_AgencyRuleNodeId = "RAPBK";
        private const int m_CREATEPermission = 29337;
        private const int m_MODIFYPermission = 29338;
        private const int m_DELETEPermission = 29339;
        private const string m_NOChildNodes = "_NoChildNodes_";

        /// <summary>
        /// These are the product family and business object names used for rules common to all
        /// products. They equal this namespace and the KeywordRule name.
        /// </summary>
        private const string m_COMMONRULEProductFamily = "Welririx.Core.DataOutput";
        private const string m_COMMONRULEBusinessObject = "KeywordRule";
        /// <summary>
        /// This is the state key under which the delimiter is stored, not the delimiter itself.
        /// </summary>
        private const string m_KEYWORDDelimiter = "Delimiter";
        #endregion
        #endregion

        #region Base Class Override

        #region PageUrl
        /// <summary>
        /// Url of the keyword and rule management page
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // For example, a PagePath of "Pages" gives "Pages/ManageKeywordAndRule.aspx".
                return PagePath + "/" + m_ManageKeywordPageURL;
            }
        }
        #endregion

        #region SetDefaultValues

        /// <summary>
        /// Method to set the value of the state variable
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            /* method specific declarations goes here */
            Result result = Result.Success;

            // The validation mode is set before the base defaults run.
            PageValidationMode = PageValidationMode.PageOnly;

            result += base.SetDefaultValues();

            if (result.IsSuccess)
            {
                // Each component is registered in CompList under its short name only if
                // NewComponent returns an object of the expected interface. Otherwise it is
                // skipped without an error, and later lookups by that name will not find it.
                IKeywordSetup objKeywordSetup = NewComponent(m_KEYWORDMoniker, CurrentUser) as IKeywordSetup;
                if (objKeywordSetup != null)
                {
                    CompList.Add(objKeywordSetup, m_KEYWORD);
                }

                IKeywordSetupCollection objKeywordCollection = NewComponent(m_KEYWORDCOLLECTIONMoniker, CurrentUser) as IKeywordSetupCollection;
                if (objKeywordCollection != null)
                {
                    CompList.Add(objKeywordCollection, m_KEYWORDCOLLECTION);
                }

                IAgencyKeyword objAgencyKeyword = NewComponent(m_AGENCYKEYWORDMoniker, CurrentUser) as IAgencyKeyword;
                if (objAgencyKeyword != null)
                {
                    CompList.Add(objAgencyKeyword, m_AGENCYKEYWORD);
                }

                IAgencyKeywordCollection objAgencyKeywordCollection = NewComponent(m_AGENCYKEYWORDCOLLECTIONMoniker, CurrentUser) as IAgencyKeywordCollection;
                if (objAgencyKeywordCollection != null)
                {
                    CompList.Add(objAgencyKeywordCollection, m_AGENCYKEYWORDCOLLECTION);
                }

                IBOKeyword objBOKeyword = NewComponent(m_BOKEYWORDMoniker, CurrentUser) as IBOKeyword;
                if (objBOKeyword != null)
                {
                    CompList.Add(objBOKeyword, m_BOKEYWORD);
                }

                IBOKeywordCollection objBOKeywordCollection = NewComponent(m_BOKEYWORDCOLLECTIONMoniker, CurrentUser) as IBOKeywordCollection;
                if (objBOKeywordCollection != null)
                {
                    CompList.Add(objBOKeywordCollection, m_BOKEYWORDCOLLECTION);
                }

                IKeywordRule objKeywordSaveRule = NewComponent(m_RULEMoniker, CurrentUser) as IKeywordRule;
                if (objKeywordSaveRule != null)
                {
                    CompList.Add(objKeywordSaveRule, m_RULE);
                }

                IKeywordRuleCollection objSaveRuleCollection = NewComponent(m_RULECOLLECTIONMoniker, CurrentUser) as IKeywordRuleCollection;
                if (objSaveRuleCollection != null)
                {
                    CompList.Add(objSaveRuleCollection, m_RULECOLLECTION);
                }

                IRuleParameterCollection objRuleParameterCollection = NewComponent(m_RULEPARAMETERCOLLECTIONMoniker, CurrentUser) as IRuleParameterCollection;
                if (objRuleParameterCollection != null)
                {
                    CompList.Add(objRuleParameterCollection, m_RULEPARAMETERCOLLECTION);
                }

                IDerivedKeyword objDerivedKeyword = NewComponent(m_DERIVEDKEYWORDMoniker, CurrentUser) as IDerivedKeyword;
                if (objDerivedKeyword != null)
                {
                    CompList.Add(objDerivedKeyword, m_DERIVEDKEYWORD);
                }

                IDerivedKeywordCollection objDerivedKeywordCollection = NewComponent(m_DERIVEDKEYWORDCOLLECTIONMoniker, CurrentUser) as IDerivedKeywordCollection;
                if (objDerivedKeywordCollection != null)
                {
                    CompList.Add(objDerivedKeywordCollection, m_DERIVEDKEYWORDCOLLECTION);
                }

                IDerivedKeywordRule objDerivedKeywordRule = NewComponent(m_DERIVEDKEYWORDRULEMoniker, CurrentUser) as IDerivedKeywordRule;
                if (objDerivedKeywordRule != null)
                {
                    CompList.Add(objDerivedKeywordRule, m_DERIVEDKEYWORDRULE);
                }

                IAgencyVariables objCustomVariable = NewComponent(m_CUSTOMVARIABLESMoniker, CurrentUser) as IAgencyVariables;
                if (objCustomVariable != null)
                {
                    CompList.Add(objCustomVariable, m_CUSTOMVARIABLE);
                }

                IAgencyVariablesCollection objCustomVariableCollection = NewComponent(m_CUSTOMVARIABLECOLLECTIONMoniker, CurrentUser) as IAgencyVariablesCollection;
                if (objCustomVariableCollection != null)
                {
                    CompList.Add(objCustomVariableCollection, m_CUSTOMVARAIBLECOLLECTION);
                }

                // Unlike the other components, this one is created without the CurrentUser
                // argument.
                IDerivedKeywordRuleParameterValue objRuleParameterValue = NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker) as IDerivedKeywordRuleParameterValue;
                if (objRuleParameterValue != null)
                {
                    CompList.Add(objRuleParameterValue, m_DERIVEDKEYWORDRULEPARAMETERVALUE);
                }

                // Stores the node id delimiter '|' under the state key "Delimiter". Every tree
                // method splits and joins node ids with it, and CleanUpStateSettings clears it.
                SaveStateValue(m_KEYWORDDelimiter, '|');
            }

            return result;
        }
        #endregion

        #region CleanUpStateSettings
        /// <summary>
        /// Clean up the set state variables
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // All state is cleared before the base cleanup runs. The delimiter is cleared as well,
            // so the tree handlers cannot split node ids after this.
            ClearStateValue(m_SVXmlDoc);
            ClearStateValue(m_SVCurrentMode);
            ClearStateValue(m_SVOperationMode);
            ClearStateValue(m_SVNodeId);
            ClearStateValue(m_SVKeywordNodeId);
            ClearStateValue(m_SVPageMode);
            ClearStateValue(m_SVParameterGridRowIndex);
            ClearStateValue(m_SVarrDeletedRuleParameterKey);
            ClearStateValue(m_SVCurrentPage);
            ClearStateValue(m_SVIsMsgPopUpOnChange);
            ClearStateValue(m_SVRuleOperation);
            ClearStateValue(m_SVDTDerivedRule);
            ClearStateValue(m_SVDTDerivedRuleParameter);
            ClearStateValue(m_SVDeletedRule);
            ClearStateValue(m_SVEditedRule);
            ClearStateValue(m_SVRuleIdentity);
            ClearStateValue(m_SVDerivedKeywordOperation);
            ClearStateValue(m_SVModifiedRuleID);
            ClearStateValue(m_SVForImport);
            ClearStateValue(m_KEYWORDDelimiter);
            base.CleanUpStateSettings();
            return;
        }
        #endregion

        #region InitialLoad

        /// <summary>
        /// used to decide which page load, this initial load will decide it based on the process from SPT, 
        /// on how to invoke the applet (restore state or initial load)
        /// </summary>
        protected override Result InitialLoad(string id)
        {
            // The id is forwarded to the base; the parameterless overload below does the loading.
            return base.InitialLoad(id);
        }

        #region InitialLoad
        /// <summary>
        /// this is the overloaded method also called via 'RestoreState', Load tree and setthe default link in the right side
        /// </summary>
        protected override Welririx.Core.Result InitialLoad()
        {
            Result result = Result.Success;

            /* make the initial settings for the base and this class */
            result += base.InitialLoad();

            if (result.IsSuccess)
            {
                object objStateValue = GetStateValue(m_SVCurrentPage);
                string sCurrentPage = NullDefault.StringDefault;

                if (objStateValue != null)
                {
                    sCurrentPage = Converter.CastToString(objStateValue);
                }

                // The current page state decides what is rebuilt. The rule selection popup reloads
                // only its own page and the category page loads nothing. Any other value,
                // including no state at all, loads the full tree.
                if (sCurrentPage.Equals("SelectRuleForDerivedKeyword"))
                {
                    result += LoadSelectRulePage();                    
                }
                else if (sCurrentPage.Equals("AddCategory"))
                {
                    // if we are adding category we are simply not doing anyting
                    ;
                }
                else
                {

                    if (result.IsSuccess)
                    {
                        result += LoadTree();
                    }

                    if (result.IsSuccess)
                    {
                        // The derived keyword rule table schema is created after the tree and
                        // before the default page; a tree failure skips both steps.
                        result += CreateDKRuleDetailsDatatableSchema();
                    }

                    // The SetDefaultPage needs to come last, as it needs CreateKeywords tree which is created in LoadTree method
                    if (result.IsSuccess)
                    {
                        result += SetDefaultPage();
                    }
                }
            }
            // This runs outside the success checks, so the tab title is set even when loading
            // failed. Its result is still added to the returned result.
            result += base.SetViewTabTitle("Keyword Manager");
            return result;            
        }
        #endregion
        #endregion

        #region InitView

        /// <summary>
        /// sets view in case its loaded in WorkCenter mode
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            Result result = Result.Success;

            if (result.IsSuccess)
            {
                // SetViewPage receives the full page URL from PageUrl.
                result += SetViewPage(PageUrl);
            }
            return result;
        }
        #endregion
        #endregion

        #region Platform Method

        #region OnExpandCreateTreeNode
        /// <summary>
        /// This method is called by OnTreeNodeExpand to create user selected node
        /// </summary>
        /// <returns></returns>
        public Result OnExpandCreateTreeNode()
        {
            Result result = Result.Success;
            using (WelririxCXDReader reader = new WelririxCXDReader())
            {
                string sSelectedNodeId = NullDefault.StringDefault;
                result += GetSelectedNodeId(m_KEYWORDNEWTree, out sSelectedNodeId);

                if (result.IsSuccess)
                {
                    // The node type is the segment before the first delimiter. Split always
                    // returns at least one element, so an id without a delimiter is taken whole.
                    // The delimiter is read from state set in SetDefaultValues, so this handler
                    // relies on that state still being present.
                    string sNodeType = sSelectedNodeId.Split(Converter.CastToChar(GetStateValue(m_KEYWORDDelimiter)))[0];
          
                    // Types not listed fall through, and the method returns the selection result
                    // unchanged. Several codes share a handler because keyword and rule branches
                    // at the same level expand the same way. Only the property and rule levels
                    // receive the CXD reader, which is disposed when the using block ends.
                    switch (sNodeType)
                    {   
                        case m_BOKeywordId:
                        case m_BORuleId:
                            result += AddRemainingBOProductFamilyNodes(sSelectedNodeId);
                            break;
                        case m_BOKeywordPFId:
                        case m_BORulePFId:
                            result += AddRemainingBONodes(sSelectedNodeId);
                            break;
                        case m_BOKeywordBOId:
                            result += AddRemainingBOPropertyNodes(sSelectedNodeId, reader);
                            break;
                        case m_AgencyKeywordId:
                        case m_AgencyRuleId:
                            result += AddRemainingAgencyProductFamilyNodes(sSelectedNodeId);
                            break;
                        case m_AgencyKeywordPFId:
                        case m_AgencyRulePFId:
                            result += AddRemainingAgencyBONodes(sSelectedNodeId);
                            break;
                        case m_AgencyKeywordBOId:
                            result += AddRemainingAgencyPropertyNodes(sSelectedNodeId, reader);
                            break;
                        case m_BORuleBOId:
                        case m_CommonRuleId:
                        case m_CommonRuleCategoryId:
                        case m_AgencyRuleBOId:
                            result += AddRemainingRuleNodes(sSelectedNodeId, reader);
                            break;
                    }       
                }
            }
            return result;
        }
        #endregion

        #region OnExpandExistingTreeNode
        /// <summary>
        /// This method is called by OnTreeNodeExpand to create user selected node
        /// </summary>
        /// <returns></returns>
        public Result OnExpandExistingTreeNode()
        {
            Result result = Result.Success;
            using (WelririxCXDReader reader = new WelririxCXDReader())
            {
                string sSelectedNodeId = NullDefault.StringDefault;
                result += GetSelectedNodeId(m_KEYWORDTree, out sSelectedNodeId);

                if (result.IsSuccess)
                {
                    string sNodeType = sSelectedNodeId.Split(Converter.CastToChar(GetStateValue(m_KEYWORDDelimiter)))[0];

                    // This is the same dispatch as for the create tree, applied to the existing
                    // tree. Every handler gets false, and only the BO and agency keyword levels
                    // and the rule levels receive the reader.
                    switch (sNodeType)
                    {
                        case m_CustomVariableId:
                            result += AddExistingCustomVariables(false);
                            break;
                        case m_BOKeywordPFId:
                            result += AddExistingBONodes(sSelectedNodeId, false);
                            break;
                        case m_BOKeywordBOId:
                            result += AddExistingBOKeywordNodes(sSelectedNodeId, false, reader);
                            break;
                        case m_AgencyKeywordPFId:
                            result += AddExistingAgencyKeywordBONodes(sSelectedNodeId, false);
                            break;
                        case m_AgencyKeywordBOId:
                            result += AddExistingAgencyKeywordNodes(sSelectedNodeId, false, reader);
                            break;
                        case m_DerivedKeywordCategoryId:
                            result += AddExistingDerivedKeywords(sSelectedNodeId, false);
                            break;
                        case m_BORulePFId:
                        case m_AgencyRulePFId:
                            result += LoadExistingRuleBONodes(sSelectedNodeId, false);
                            break;
                        case m_BORuleBOId:
                        case m_CommonRuleCategoryId:
                        case m_AgencyRuleBOId:
                            result += AddExistingRuleNodes(sSelectedNodeId, false, reader);
                            break;
                    }
                }
            }
            return result;
        }
        #endregion

        # region OnClickExistingTreeNode
        /// <summary>
        /// click the tree nodes 
        /// </summary>
        /// <returns></returns>
        public Result OnClickExistingTreeNode()
        {
            Result result = Result.Success;
            // The click type is stored in state before the operation mode check runs.
            SaveStateValue(m_SVCurrentMode, "LeftClick");
            result += CheckForOperationModeChange();
            return result;
        }
        #endregion
        #endregion

        #region Logic to Load Right hand side page

        #region LoadTree
        /// <summary>
        /// Load tree for all, currently do not have any permissions for tree
        /// </summary>
        private Result LoadTree()
        {
            Result result = Result.Success;

            /* load keywords */
            result += LoadKeywordsNode();

            // Rules are loaded only when the whole keyword branch loaded without error.
            if (result.IsSuccess)
            {
                result += LoadRulesNode();
            }

            return result;
        }
        #endregion

        #region LoadKeywordsNode
        /// <summary>
        /// This is used to load Keywords Node, all product keywords
        /// </summary>
        /// <returns></returns>
        private Result LoadKeywordsNode()
        {
            Result result = Result.Success;
            Hashtable menu = new Hashtable();

            // Root node ids are the bare type codes with no delimiter. They are parented to "Root"
            // and shown expanded from the start.
            result += AddTreeNode(
                m_KEYWORDTree,                // Tree id
                m_KeywordId,        // Mapped Node Id
                "Keywords",         // Display Node Text
                "Root",             // Parent Node Id
                true,               // Has Children?
                menu,               // Menu Item List
                true,               // Is Parent Node Expanded?
                false,              // Does this tree has Check Box?
                "",                 // Data type
                false);             // is it sorted?

            if (result.IsSuccess)
            {
                // Children load in this order, each only if all previous loads succeeded, so the
                // first failure stops the rest.
                result += AddExistingCustomVariableNodes(true, true);
                if (result.IsSuccess)
                {
                    result += LoadExistingBOKeywordNodes();
                }

                if (result.IsSuccess)
                {
                    result += LoadExistingAgencyKeywordNodes();
                }

                if (result.IsSuccess)
                {
                    result += AddExistingDerivedKeywordsNode(true);
                }
            }
            return result;
        }
        #endregion

        #region LoadRulesNode
        /// <summary>
        /// Load Rules Node, all product rules
        /// </summary>
        /// <returns></returns>
        private Result LoadRulesNode()
        {
            Result result = Result.Success;
            Hashtable menu = new Hashtable();

            result += AddTreeNode(
                m_KEYWORDTree,                // Tree id
                m_RuleId,           // Mapped Node Id
                "Rules",            // Display Node Text
                "Root",             // Parent Node Id
                true,               // Has Children?
                menu,               // Menu Item List
                true,               // Is Parent Node Expanded?
                false,              // Does this tree has Check Box?
                "",                 // Data type
                false);             // is it sorted?

            if (result.IsSuccess)
            {
                // Rule branches load in the same guarded order: common, BO, then agency rules.
                result += LoadExistingCommonRuleNodes();
            }

            if (result.IsSuccess)
            {
                result += LoadExistingDorverenRuleNodes();
            }

            if (result.IsSuccess)
            {
                result += LoadExistingAgencyRuleNodes();
            }
            return result;
        }
        #endregion

        #region AddProductFamilyNodes
        /// <summary>
        /// Adds the product family nodes below the parent node
        /// </summary>
        /// <param name="p_sTreeId"></param>
        /// <param name="p_sParentNodeId"></param>
        /// <param name="p_bExpandParent"></param>
        /// <param name="p_dtProductFamily"></param>
        /// <returns></returns>
        private Result AddProductFamilyNodes(string p_sTreeId, string p_sParentNodeId, bool p_bExpandParent, DataTable p_dtProductFamily)
        {
            Result result = Result.Success;

            // A null or empty table adds nothing and returns success.
            if (p_dtProductFamily != null && p_dtProductFamily.Rows.Count > 0)
            {
                bool bAllowMultipleCheckBox = false;

                // only for adding new Keywords and Rules allowing multiple nodes, when we add new rules or new keywords it is handeled...
                // ... by 'm_KEYWORDNEWTree'
                if (p_sTreeId.Contains(m_KEYWORDNEWTree))
                {
                    // Checkbox nodes are allowed only in the tree used for adding new keywords and
                    // rules. The test uses Contains rather than equality, so any tree id
                    // containing that name qualifies.
                    bAllowMultipleCheckBox = true;
                }

                ArrayList arrCompareCollection = new ArrayList();
                // A parent whose id starts with one of the four root type codes is mapped to the
                // matching product family code. Any other parent keeps its own id as the prefix
                // for child ids. All codes are five characters long, so StartsWith matches only
                // that code at the start of the id.
                string sNodeId = p_sParentNodeId;

                // map the parent node to the product family node id of its keyword or rule type
                if (p_sParentNodeId.StartsWith(m_BOKeywordId))
                {
                    sNodeId = m_BOKeywordPFId;
                }
                else if (p_sParentNodeId.StartsWith(m_AgencyKeywordId))
                {
                    sNodeId = m_AgencyKeywordPFId;
                }
                else if (p_sParentNodeId.StartsWith(m_BORuleId))
                {
                    sNodeId = m_BORulePFId;
                }
                else if (p_sParentNodeId.StartsWith(m_AgencyRuleId))
                {
                    sNodeId = m_AgencyRulePFId;
                }

                string sProductFamilyKey = NullDefault.StringDefault;

                // split the node key we can get the key else prod key will be null
                if (p_sParentNodeId.Contains(GetStateValue(m_KEYWORDDelimiter).ToString()))
                {
                    // The Contains check above guarantees the delimiter is present, so index 1
                    // exists. With '|' as delimiter, a parent id "KBPXX|Welririx" gives the
                    // product family key "Welririx". Only the second segment is taken; any further
                    // segments are ignored.
                    sProductFamilyKey = p_sParentNodeId.Split(Converter.CastToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
                }

                foreach (DataRow dr in p_dtProductFamily.Rows)
                {
                    string sProductFamily = dr["PRODUCTFAMILY"].ToString();

                    // This branch runs only for the first row, and only when the parent id carried
                    // no key. The key becomes that row's first dotted segment and is appended to
                    // the node id once, then reused for every later row. Example with '|': parent
                    // "KBXXX" and first row "Welririx.Core.DataOutput" give key "Welririx" and
                    // node id "KBPXX|Welririx".
                    if (sProductFamilyKey == NullDefault.StringDefault)
                    {
                        sProductFamilyKey = sProductFamily.Split('.')[0];
                        sNodeId = sNodeId + GetStateValue(m_KEYWORDDelimiter).ToString() + sProductFamilyKey;
                    }

                    // Every occurrence of "key." is stripped, then the next segment becomes the
                    // display text. Continuing the example, "Welririx.Core.DataOutput" becomes
                    // "Core.DataOutput", the text is "Core" and the node id is
                    // "KBPXX|Welririx.Core". A row whose name does not contain the key keeps its
                    // own first segment.
                    sProductFamily = sProductFamily.Replace((sProductFamilyKey + "."), "");
                    string sSubLevelNodeText = sProductFamily.Split('.')[0];

                    string sSubLevelNodeId = sNodeId + "." + sSubLevelNodeText;
                    // Several product families share one sub-level segment. For example,
                    // "Welririx.Core.DataOutput" and "Welririx.Core.Business" both map to
                    // "KBPXX|Welririx.Core", so only the first row adds that node.
                    if (!arrCompareCollection.Contains(sSubLevelNodeId))
                    {
                        arrCompareCollection.Add(sSubLevelNodeId);

                        // Product family nodes are added unsorted and always marked as having
                        // children, so each can be expanded to load its business objects.
                        result += AddTreeNode(
                            p_sTreeId,              // Tree id
                            sSubLevelNodeId,        // Mapped Node Id
                            sSubLevelNodeText,      // Display Node Text
                            p_sParentNodeId,        // Parent Node Id
                            true,                   // Has Children?
                            new Hashtable(),        // Menu Item List
                            p_bExpandParent,        // Is Parent Node Expanded?
                            bAllowMultipleCheckBox, // Does this tree has Check Box?
                            "",                     // Data type
                            false);                 // is it sorted?
                    }
                }
            }
            return result;
        }
        #endregion

        #region AddBusinessObjectNodes
        /// <summary>
        /// Adds the business object nodes below the product family node
        /// </summary>
        /// <param name="p_sTreeId"></param>
        /// <param name="p_sParentNodeId"></param>
        /// <param name="p_bExpandParent"></param>
        /// <param name="p_dtBussinessObject"></param>
        /// <returns></returns>
        private Result AddBusinessObjectNodes(string p_sTreeId, string p_sParentNodeId, bool p_bExpandParent, DataTable p_dtBussinessObject)
        {
            Result result = Result.Success;

            // A null or empty table adds nothing and returns success.
            if (p_dtBussinessObject != null && p_dtBussinessObject.Rows.Count > 0)
            {
                bool bAllowMultipleCheckBox = false;

                // only for adding new Keywords and Rules allowing multiple nodes, when we add new rules or new keywords it is handeled...
                // ... by 'm_KEYWORDNEWTree'
                if (p_sTreeId.Contains(m_KEYWORDNEWTree))
                {
                    // As for product family nodes, only the new-item tree shows checkboxes.
                    bAllowMultipleCheckBox = true;
                }

                string sNodeId = NullDefault.StringDefault;

                // The parent's product family code is mapped to the business object code of its
                // children. Keyword and rule branches use different codes so the expand handlers
                // can tell them apart.
                if (p_sParentNodeId.StartsWith(m_BOKeywordPFId))
                {
                    sNodeId = m_BOKeywordBOId;
                }
                else if (p_sParentNodeId.StartsWith(m_AgencyKeywordPFId))
                {
                    sNodeId = m_AgencyKeywordBOId;
                }
                else if (p_sParentNodeId.StartsWith(m_BORulePFId))
                {
                    sNodeId = m_BORuleBOId;
                }
                else if (p_sParentNodeId.StartsWith(m_AgencyRulePFId))
                {
                    sNodeId = m_AgencyRuleBOId;
                }

                // business object node check
                ArrayList arrCompareCollection = new ArrayList();

                foreach (DataRow dr in p_dtBussinessObject.Rows)
                {
                    // The parent id must contain the delimiter, because segment 1 is read without
                    // a check. That segment holds the product family part, e.g. "Welririx.Core"
                    // from "KBPXX|Welririx.Core". It is the same for every row but is recomputed
                    // on each pass.
                    string sProductFamily = p_sParentNodeId.Split(Converter.CastToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
                    string sBusinessObject = dr["BUSINESSOBJECT"].ToString();
                    
                    // The child id is the type code, product family and business object joined by
                    // the delimiter, e.g. "KBPBX|Welririx.Core|KeywordSetup". If the parent
                    // matched none of the four codes, sNodeId stays at its default and the id
                    // starts with that value.
                    string sSubNodeParentId = sNodeId + GetStateValue(m_KEYWORDDelimiter).ToString() + sProductFamily + GetStateValue(m_KEYWORDDelimiter).ToString() + sBusinessObject;

                    // Rows are deduplicated by business object name alone. A name repeated within
                    // this parent adds one node, taken from the first row.
                    if (!arrCompareCollection.Contains(sBusinessObject))
                    {
                        // business objects are unique unlike product family
                        arrCompareCollection.Add(sBusinessObject);
                        // Business object nodes are added sorted and marked as having children, so
                        // their properties or rules load on expand.
                        result += AddTreeNode(
                            p_sTreeId,              // Tree id
                            sSubNodeParentId,       // Mapped Node Id
                            sBusinessObject,        // Display Node Text
                            p_sParentNodeId,        // Parent Node Id
                            true,                   // Has Children?
                            new Hashtable(),        // Menu Item List
                            p_bExpandParent,        // Is Parent Node Expanded?
                            bAllowMultipleCheckBox, // Does this tree has Check Box
                            "",                     // Data type
                            true);                 // sorting is allowed
                    }
                }
            }
            return result;
        }
        #endregion

        #region AddTreeNode - Overloaded
        /// <summary>
        /// This is overloaded method for all treenode implementation
        /// </summary>
        /// <param name="p_sTreeId"></param>
        /// <param name="p_sNodeId"></param>
        /// <param name="p_sDisplayNodeText"></param>
        /// <param name="p_sParentNodeId"></param>
        /// <param name="p_bHasChildren"></param>
        /// <param name="p_htMenuContextAndEventName"></param>
        /// <param name="p_bExpandParent"></param>
        /// <param name="p_bHasCheckBox"></param>
        /// <param name="p_sDataType"></param>
        /// <param name="p_bIsSorted"></param>
        /// <returns></returns>
        private Result AddTreeNode(string p_sTreeId, string p_sNodeId, string p_sDisplayNodeText, string p_sParentNodeId, bool p_bHasChildren, Hashtable p_htMenuContextAndEventName, bool p_bExpandParent, bool p_bHasCheckBox, string p_sDataType = NullDefault.StringDefault, bool p_bIsSorted = false)
        {
            // Forwards to the full overload with null as the last argument. The defaults leave the
            // data type at NullDefault.StringDefault and sorting off.
            return AddTreeNode(p_sTreeId, p_sNodeId, p_sDisplayNodeText, p_sParentNodeId, p_bHasChildren, p_htMenuContextAndEventName, p_bExpandParent, p_bHasCheckBox, p_sDataType, p_bIsSorted, null);
        }
        #endregion
        #endregion
    }
}
