/*
 * Builds and checks a derived keyword as an ordered chain of rules. Each rule is one row of a
 * state-held DataTable, and its parameter values sit in a second state table, linked to the rule
 * by an identity key. LoadRuleParameterGrid fills the parameter grid for a chosen rule and marks
 * its first parameter with the name whose output feeds it. ValidateRulesOnDone is the commit path:
 * it checks a modified rule's type against the chain, writes the rule row and then its parameters
 * and display text, and rebuilds the derived keyword's rule components from both tables before
 * closing the modal view. The rule row must be written before its parameters, because the
 * parameter step reads the rule's name and type from the row at the identity's position.
 * CheckDataType and ValidateSave test a single parameter value and a whole keyword before it is
 * saved.
 */
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Data;
namespace Welririx.Core.DataOutput
{
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        /// <summary>
        /// This method is loads grid rule parameter grid for the selected
        /// parameter of the selected rule
        /// </summary>
        /// <param name="p_objRuleParameters">Takes RuleParameter collection as an input</param>
        /// <returns>Returns Sucess if load sucessfull</returns>
        private Result LoadRuleParameterGrid(IRuleParameterCollection p_objRuleParameters)
        {
            // Errors build up in this Result through +=, and each later step runs only while
            // IsSuccess holds. The first failure therefore skips the rest of the build and also
            // the grid update in the finally block.
            Result l_enmResult = Result.Success;
            DataTable l_dTableParameterGridSource = new DataTable();
            GridState l_grdstate;
            try
            {
                //Create table scehma to load grid
                l_enmResult += CreateTempSchema(l_dTableParameterGridSource);
                // The Rows.Add calls below pass seven values by position, so they depend on the
                // column order that CreateTempSchema sets up.
                if (l_enmResult.IsSuccess)
                {
                    // This component supplies the base keyword, whose name feeds the first rule of
                    // the chain.
                    IDerivedKeywordRuleParameterValue l_objDerivedKeywordRuleParameterValue =
                    this.CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue;

                    if (l_objDerivedKeywordRuleParameterValue != null)
                    {
                        // This state table holds the rule chain built so far. Its row count and
                        // the edited row's order decide which name feeds the selected rule's first
                        // parameter.
                        DataTable l_dTableDerivedKeywordRuleTable = (DataTable)GetStateValue(m_SVDTDerivedRule);
                        //Differ - to make difference between base keyword and derived keyword rule
                        string l_strDifferNameWithPrevious = NullDefault.StringDefault;
                        // With no rules yet (the else branch), the new rule is first in the chain
                        // and is fed by the base keyword.
                        if (l_dTableDerivedKeywordRuleTable.Rows.Count > NullDefault.IntDefault)
                        {
                            string l_strRuleOperation = Converter.CastToString(GetStateValue(m_SVRuleOperation));
                            // Adding appends to the end of the chain, so the feeding name is the
                            // rule name on the last existing row. For example, with rules A and B
                            // in place, a new rule's first parameter shows B.
                            if (l_strRuleOperation.Equals(m_ADD))
                            {
                                l_strDifferNameWithPrevious = Converter.CastToString(l_dTableDerivedKeywordRuleTable.Rows[l_dTableDerivedKeywordRuleTable.Rows.Count - 1]["gcDerivedKeywordRuleName"]);
                            }
                            else
                            {
                                int l_iIndentityKey = NullDefault.IntDefault;
                                object l_objIdentityKey = GetStateValue(m_SVRuleIdentity);
                                if (l_objIdentityKey != null)
                                {
                                    l_iIndentityKey = Converter.CastToInt(l_objIdentityKey);
                                    // The edited row is found by its identity key, and its
                                    // gcDerivedRuleOrder says where it sits in the chain.
                                    DataRow[] l_datarow = l_dTableDerivedKeywordRuleTable.Select(" gcIdentityKey = " + l_iIndentityKey);
                                    int l_iRuleOrderNO = Converter.CastToInt(l_datarow[0]["gcDerivedRuleOrder"]);
                                    // Order 1 is fed by the base keyword. An order n above 1 is
                                    // fed by the rule at row index n-2, the one just before it,
                                    // which relies on rows being stored in chain order. For order
                                    // 3, row index 1 holds the second rule's name.
                                    if (l_iRuleOrderNO == 1)
                                    {
                                        l_strDifferNameWithPrevious = l_objDerivedKeywordRuleParameterValue.BaseKeywordInterface.Name;
                                    }
                                    else if (l_iRuleOrderNO > 1)
                                    {
                                        l_strDifferNameWithPrevious = Converter.CastToString(l_dTableDerivedKeywordRuleTable.Rows[l_iRuleOrderNO - 2]["gcDerivedKeywordRuleName"]);
                                    }
                                }
                                else
                                {
                                    // Without a stored identity the edited row cannot be found, so
                                    // an error is recorded and the grid fill below is skipped.
                                    l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVRuleIdentity state value is null in RenderModifyPage.");
                                }
                            }
                        }
                        else
                        {
                            l_strDifferNameWithPrevious = l_objDerivedKeywordRuleParameterValue.BaseKeywordInterface.Name;
                        }
                        if (l_enmResult.IsSuccess)
                        {
                            // The counter starts at NullDefault.IntDefault and is incremented
                            // after each parameter. Only the first parameter enumerated takes the
                            // Y branch and carries the feeding name; every later one gets N and an
                            // empty name.
                            int l_iParameterOrder = NullDefault.IntDefault;
                            foreach (IRuleParameter l_objRuleParameter in p_objRuleParameters)
                            {
                                if (l_iParameterOrder == NullDefault.IntDefault)
                                {
                                    // Enum.GetName turns the numeric data type into its
                                    // KeywordDataType member name for display.
                                    l_dTableParameterGridSource.Rows.Add(
                                                                        l_objRuleParameter.Rule.RuleKey,
                                                                        l_objRuleParameter.RuleParameterKey,
                                                                        l_objRuleParameter.Order,
                                                                        Enum.GetName(typeof(KeywordDataType), l_objRuleParameter.DataType),
                                                                        l_objRuleParameter.DisplayName,
                                                                        "Y",
                                                                        l_strDifferNameWithPrevious);
                                }
                                else
                                {
                                    l_dTableParameterGridSource.Rows.Add(
                                                                      l_objRuleParameter.Rule.RuleKey,
                                                                      l_objRuleParameter.RuleParameterKey,
                                                                      l_objRuleParameter.Order,
                                                                      Enum.GetName(typeof(KeywordDataType), l_objRuleParameter.DataType),
                                                                      l_objRuleParameter.DisplayName,
                                                                      "N", NullDefault.StringDefault);
                                }
                                l_iParameterOrder++;
                            }
                        }
                    }
                    else
                    {
                        // Without this component there is no base keyword to name, so loading
                        // stops with an error.
                        l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "Derived Keyword Rule Parameter Value is null in LoadRuleParameterGrid.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while building is returned as a FAILEDLoad result with its
                // message instead of propagating. That failure also keeps the finally block from
                // touching the grid.
                l_enmResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ex.Message); ;
            }
            finally
            {
                // The grid is replaced only after a successful build. Existing rows are cleared
                // first and the new table is added only if clearing succeeded, so old and new rows
                // are not mixed.
                if (l_enmResult.IsSuccess)
                {
                    l_grdstate = this.GetControlValueContaining("grdSelectedRuleParameter") as GridState;
                    if (l_grdstate != null)
                    {
                        l_enmResult += l_grdstate.ClearData();
                        if (l_enmResult.IsSuccess)
                        {
                            l_enmResult += l_grdstate.AddData(l_dTableParameterGridSource);
                        }
                    }
                    else
                    {
                        l_enmResult += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "grdSelectedRuleParameter gridstate is not found in LoadRuleParameterGrid.");
                    }
                }
            }
            return l_enmResult;
        }

        /// <summary>
        /// This method is to check the validation part and saving operation for Derived keyword
        /// </summary>
        /// <returns></returns>
        private Result ValidateRulesOnDone(DataTable p_dTableRuleForDerivedKeyword, DataTable p_dTableRuleParameterForDerivedKeyword, int p_iSelectedRuleKey, string p_sModeOfOperation)
        {
            // l_bAddNewDerivedkeyword is cleared only by the data type mismatch below. When it is
            // false, nothing is saved and the modal stays open, even though the Result may still
            // report success.
            Result l_enmResult = Result.Success;
            bool l_bAddNewDerivedkeyword = true;
            //Derived Rule Datatype should match with the previous rule
            IKeywordRule l_objRule = this.CompList.GetByID("KeywordRule") as IKeywordRule;
            // A missing rule component records an error, and that error also keeps the commit
            // block below from using l_objRule.
            if (l_objRule != null)
            {
                // Only modify mode gets the chain type check; the check further down guards only a
                // rule that has a successor in the chain.
                if (p_sModeOfOperation.ToUpper().Equals(m_MODIFY))
                {
                    int l_iSelectedRowIdentityKey = NullDefault.IntDefault;
                    object l_objRuleIdentity = GetStateValue(m_SVRuleIdentity);
                    if (l_objRuleIdentity != null)
                    {
                        l_iSelectedRowIdentityKey = Converter.CastToInt(l_objRuleIdentity);
                        if (p_dTableRuleForDerivedKeyword.Rows.Count > NullDefault.IntDefault)
                        {
                            DataRow[] l_selectedRule = p_dTableRuleForDerivedKeyword.Select(" gcIdentityKey = " + l_iSelectedRowIdentityKey);
                            // When no new rule was picked, the edited row's current base rule key
                            // is used, so the same rule is saved again with fresh parameters.
                            if (p_iSelectedRuleKey == NullDefault.IntDefault)
                            {
                                p_iSelectedRuleKey = Converter.CastToInt(l_selectedRule[0]["gcBaseRuleKey"]);
                            }
                            // The type check applies only when the edited row has a successor,
                            // meaning its order is below the row count. With three rules, editing
                            // order 1 or 2 is checked and editing order 3 is not.
                            if (p_dTableRuleForDerivedKeyword.Rows.Count > 1 && Converter.CastToInt(l_selectedRule[0]["gcDerivedRuleOrder"]) < p_dTableRuleForDerivedKeyword.Rows.Count)
                            {
                                int l_iNextRuleRuleDataType = NullDefault.IntDefault;
                                l_objRule.RuleKey = p_iSelectedRuleKey;

                                Result l_resLoadResult = Result.Success;
                                // LoadByKey can succeed yet report no data found when the rule was
                                // deleted elsewhere, so that case is tested separately and turned
                                // into an error.
                                l_resLoadResult += l_objRule.LoadByKey();
                                if (l_resLoadResult.IsSuccess)
                                {
                                    l_enmResult += l_resLoadResult;
                                    if (l_resLoadResult.IsNoDataFound)
                                    { l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "Rule Key " + p_iSelectedRuleKey + " deleted outside environment in ValidateRulesOnDone."); }
                                }
                                else
                                { l_enmResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Rule load failed in ValidateRulesOnDone."); }

                                if (l_enmResult.IsSuccess)
                                {
                                    // The loaded rule's DataType is converted by name to its
                                    // KeywordDataType number so it can be compared with the
                                    // integer stored in the row.
                                    l_iNextRuleRuleDataType = (int)Enum.Parse(typeof(KeywordDataType), Converter.CastToString(l_objRule.DataType));
                                    // The replacement rule must return the same type as the row it
                                    // replaces, because later rules in the chain take this rule's
                                    // output. Otherwise a message is shown and nothing is saved.
                                    if (l_iNextRuleRuleDataType != Converter.CastToInt(l_selectedRule[0]["gcDerivedKeywordRuleDataType"]))
                                    {
                                        l_bAddNewDerivedkeyword = false;
                                        l_enmResult += DisplayMessage("NotMatchDataTypeOfNextRule", "Derived Keyword", null);
                                    }
                                }
                            }

                        }
                    }
                    else
                    { l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVRuleIdentity statevalue is NULL in ValidateRulesOnDone."); }
                }

            }
            else
            { l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "RULE object is NULL in ValidateRulesOnDone."); }
            if (l_enmResult.IsSuccess)
            {
                // Saving needs the flag still set and a selected rule key above 1; otherwise the
                // method returns without saving or closing the view.
                if (l_bAddNewDerivedkeyword && p_iSelectedRuleKey > 1)
                {
                    string l_strKeywrodName = NullDefault.StringDefault;
                    Result l_resLoadResult = Result.Success;
                    // In modify mode with a successor the rule is already loaded above; in every
                    // other case it is loaded here by the selected key.
                    if (!l_objRule.IsLoaded)
                    {
                        l_objRule.RuleKey = p_iSelectedRuleKey;
                        l_resLoadResult += l_objRule.LoadByKey();
                        if (l_resLoadResult.IsSuccess)
                        { l_enmResult += l_resLoadResult; }
                        else
                        { l_enmResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Rule load failed in ValidateRulesOnDone."); }
                    }

                    if (l_enmResult.IsSuccess)
                    {
                        // l_resLoadResult stays Result.Success when the rule was loaded earlier,
                        // so this no-data test only applies to a load done just above.
                        if (!l_resLoadResult.IsNoDataFound)
                        { l_enmResult += SaveRuleInformationInDataTable(l_objRule, p_dTableRuleForDerivedKeyword, p_sModeOfOperation); }
                        else
                        { l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "Rule Key " + p_iSelectedRuleKey + " deleted outside environment in ValidateRulesOnDone."); }
                    }
                    if (l_enmResult.IsSuccess)
                    {
                        // The parameter step runs after the rule row is written because it reads
                        // the rule's name and type from that row, which in add mode is the newly
                        // appended last row.
                        l_enmResult += SaveRuleParamInformationInDataTable(p_dTableRuleForDerivedKeyword, p_dTableRuleParameterForDerivedKeyword, p_sModeOfOperation);
                        if (l_enmResult.IsSuccess)
                        {
                            IDerivedKeywordRuleParameterValue l_objDerivedKeywordRuleParameterValue =
                                this.CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue;
                            if (l_objDerivedKeywordRuleParameterValue != null)
                            {
                                // The returned name is the base keyword followed by each rule's
                                // usage in row order. For example, base K with usages R1(2) and
                                // R2() gives K -> R1(2) -> R2(). It is then cut to its first 100
                                // characters.
                                l_strKeywrodName = l_objDerivedKeywordRuleParameterValue.BaseKeywordInterface.Name;
                                foreach (DataRow dr in p_dTableRuleForDerivedKeyword.Rows)
                                {
                                    l_strKeywrodName = l_strKeywrodName + " -> " + Converter.CastToString(dr["gcDerivedKeywordUsage"]);
                                }
                                if (l_strKeywrodName.Length > 100)
                                {
                                    l_strKeywrodName = l_strKeywrodName.Substring(0, 100);
                                }
                            }
                            else
                            {
                                l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeywordRuleParameterValue object is NULL in ValidateRulesOnDone.");
                            }
                            // The derived keyword's usage is set to that chain text, and its rule
                            // components are then rebuilt from the two state tables the save steps
                            // above just stored.
                            IDerivedKeyword l_objDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
                            if (l_objDerivedKeyword != null)
                            {
                                l_objDerivedKeyword.Usage = l_strKeywrodName;
                                DataTable l_dTableDerivedKeywordRule = new DataTable();
                                object l_objDerivedKeywordRule = this.GetStateValue(m_SVDTDerivedRule);
                                if (l_objDerivedKeywordRule != null)
                                { l_dTableDerivedKeywordRule = (DataTable)l_objDerivedKeywordRule; }
                                else
                                { l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRule State value is NULL in ValidateRulesOnDone."); }

                                DataTable l_dTableDerivedKeywordRuleParameter = new DataTable();
                                object l_objDerivedKeywordRuleParameter = this.GetStateValue(m_SVDTDerivedRuleParameter);
                                if (l_objDerivedKeywordRuleParameter != null)
                                { l_dTableDerivedKeywordRuleParameter = (DataTable)l_objDerivedKeywordRuleParameter; }
                                else
                                { l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRuleParameter State value is NULL in ValidateRulesOnDone."); }

                                l_enmResult += GetDerivedKeywordRuleAndParameter(l_objDerivedKeyword, l_dTableDerivedKeywordRule, l_dTableDerivedKeywordRuleParameter);
                            }
                            else
                            {
                                l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword object is NULL in ValidateRulesOnDone.");
                            }
                        }
                    }
                    // On success the rule component is cleared, the current page state is reset,
                    // and the modal view closes, passing the chain text along with the OnRuleClose
                    // name.
                    if (l_enmResult.IsSuccess)
                    {
                        l_enmResult += l_objRule.Clear();
                        this.SaveStateValue(m_SVCurrentPage, NullDefault.StringDefault);
                        if (l_enmResult.IsSuccess)
                        { l_enmResult += CloseModalView("OnRuleClose", new Object[] { l_strKeywrodName }); }
                    }
                }
            }
            return l_enmResult;
        }

        /// <summary>
        /// This method is to add the parameter to the datatable
        /// </summary>
        /// <returns></returns>
        private Result SaveRuleParamInformationInDataTable(DataTable p_dTableRuleForDerivedKeyword, DataTable p_dTableRuleParameterForDerivedKeyword, string p_sModeOfOperation)
        {
            // l_iDataType keeps NullDefault.IntDefault unless a parameter of order 1 is found; it
            // is the value later stored as a new rule's first parameter type.
            Result l_enmResult = Result.Success;
            int l_iDataType = NullDefault.IntDefault;
            // This state table holds the parameter rows of every rule in the chain, told apart by
            // their identity key.
            object l_objDerivedKeywordRuleParameterObject = GetStateValue(m_SVDTDerivedRuleParameter);
            DataTable l_dTableDKRPSelectedParamTransaction = (DataTable)l_objDerivedKeywordRuleParameterObject;
            try
            {
                // In add mode the identity is the rule row count. After
                // SaveRuleInformationInDataTable has appended the new row, that count equals the
                // row's position: with two rules present the new row makes three, so the identity
                // is 3 and the row index used below is 2.
                int l_iIndentityKey = 1;
                string l_strDerivedKeywordUsage = "(";
                string l_strDerivedRuleTextDisplay = "(";
                if (p_dTableRuleForDerivedKeyword.Rows.Count > NullDefault.IntDefault)
                {
                    l_iIndentityKey = p_dTableRuleForDerivedKeyword.Rows.Count;
                }
                if (!p_sModeOfOperation.Equals(m_ADD))
                {
                    // The edited rule keeps its identity; the parameters of the rule it had are dropped.
                    l_iIndentityKey = Converter.CastToInt(GetStateValue(m_SVRuleIdentity));
                    // Delete followed by AcceptChanges removes the rows from the table outright
                    // instead of leaving them marked Deleted. Later Select calls by identity
                    // therefore see only the new parameters.
                    DataRow[] drDeleteRow = l_dTableDKRPSelectedParamTransaction.Select("gcIdentityKey=" + l_iIndentityKey);
                    foreach (DataRow dr_delete in drDeleteRow)
                    {
                        dr_delete.Delete();
                    }
                    l_dTableDKRPSelectedParamTransaction.AcceptChanges();
                }
                // The display text collects every parameter value, while the usage text skips the
                // order-1 parameter, which is the one fed from the previous step. Order 1 also
                // supplies the rule's first parameter type.
                foreach (DataRow dr in p_dTableRuleParameterForDerivedKeyword.Rows)
                {
                    //increment the string for Sentence display  
                    //save first parameter data type value
                    if (Converter.CastToInt(dr["gcParameterOrder"]) == 1)
                    {
                        l_strDerivedRuleTextDisplay = l_strDerivedRuleTextDisplay + dr["gcParameterValue"] + ",";
                        l_iDataType = (int)Enum.Parse(typeof(KeywordDataType), Converter.CastToString(dr["gcParameterType"]));
                    }
                    //leading only start parameter
                    else
                    {
                        l_strDerivedRuleTextDisplay = l_strDerivedRuleTextDisplay + dr["gcParameterValue"] + ",";
                        l_strDerivedKeywordUsage = l_strDerivedKeywordUsage + Converter.CastToString(dr["gcParameterValue"]) + ",";
                    }

                    // Each parameter is appended with the rule's identity as its last value, so
                    // all parameters of one rule share that identity.
                    l_dTableDKRPSelectedParamTransaction.Rows.Add(NullDefault.IntDefault,
                                                                  dr["gcSelectedRuleKey"],
                                                                  dr["gcRuleParameterKey"],
                                                                  dr["gcParameterName"],
                                                                  dr["gcParameterType"],
                                                                  dr["gcParameterOrder"],
                                                                  dr["gcParameterValue"],
                                                                  l_iIndentityKey);
                }
                l_dTableDKRPSelectedParamTransaction.AcceptChanges();
                //Update the displaysignature of the affected Derived Rule
                string l_strRuleName = Converter.CastToString(p_dTableRuleForDerivedKeyword.Rows[l_iIndentityKey - 1]["gcDerivedKeywordRuleName"]);
                int l_iRuleDataType = Converter.CastToInt(p_dTableRuleForDerivedKeyword.Rows[l_iIndentityKey - 1]["gcDerivedKeywordRuleDataType"]);
                string DataType = Enum.GetName(typeof(KeywordDataType), l_iRuleDataType);
                //usage saving to derived keyword
                if (l_strDerivedKeywordUsage.Length > 1)
                {
                    // Removing the final character drops the trailing comma before the closing
                    // parenthesis is added.
                    l_strDerivedKeywordUsage = l_strDerivedKeywordUsage.Substring(NullDefault.IntDefault, l_strDerivedKeywordUsage.Length - 1);
                    l_strDerivedKeywordUsage = l_strDerivedKeywordUsage + ")";
                    p_dTableRuleForDerivedKeyword.Rows[l_iIndentityKey - 1]["gcDerivedKeywordUsage"] = l_strRuleName + l_strDerivedKeywordUsage;
                    //Constructing Datadisplay for grid
                    l_strDerivedRuleTextDisplay = l_strDerivedRuleTextDisplay.Substring(0, l_strDerivedRuleTextDisplay.Length - 1);
                    l_strDerivedRuleTextDisplay = l_strDerivedRuleTextDisplay + ")";
                    l_strDerivedRuleTextDisplay = DataType + " " + l_strRuleName + l_strDerivedRuleTextDisplay;
                    p_dTableRuleForDerivedKeyword.Rows[l_iIndentityKey - 1]["gcDerivedRuleTextDisplay"] = l_strDerivedRuleTextDisplay;
                }
                else
                {
                    p_dTableRuleForDerivedKeyword.Rows[l_iIndentityKey - 1]["gcDerivedKeywordUsage"] = l_strRuleName + "()";
                    // The display text is still bare when there were no parameters at all; then no
                    // comma is removed and the result is T R().
                    if (l_strDerivedRuleTextDisplay.Length > 1)
                    {
                        l_strDerivedRuleTextDisplay = l_strDerivedRuleTextDisplay.Substring(NullDefault.IntDefault, l_strDerivedRuleTextDisplay.Length - 1);
                    }
                    p_dTableRuleForDerivedKeyword.Rows[l_iIndentityKey - 1]["gcDerivedRuleTextDisplay"] = DataType + " " + l_strRuleName + l_strDerivedRuleTextDisplay + ")";
                }

                SaveStateValue(m_SVDTDerivedRuleParameter, l_dTableDKRPSelectedParamTransaction);
                //Update First parameter Datatype for last Record of derived rule
                if (p_sModeOfOperation.Equals(m_ADD))
                {
                    // In modify mode the edited row's stored first parameter type is left as it
                    // was.
                    p_dTableRuleForDerivedKeyword.Rows[p_dTableRuleForDerivedKeyword.Rows.Count - 1]["gcDerivedKeywordRuleFirstParamDataType"] = l_iDataType;
                }
                p_dTableRuleForDerivedKeyword.AcceptChanges();
                SaveStateValue(m_SVDTDerivedRule, p_dTableRuleForDerivedKeyword);
            }
            catch (Exception ex)
            {
                // Any exception is returned as a FAILEDLoad result with its message instead of
                // propagating.
                l_enmResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ex.Message);
            }
            return l_enmResult;
        }

        /// <summary>
        /// This method is to add the rule to the datatable
        /// </summary>
        /// <param name="p_objRule">Takes Rule object as an input</param>
        /// <returns>returns a message_Success</returns>
        private Result SaveRuleInformationInDataTable(
            IKeywordRule p_objRule, DataTable p_dTableRuleForDerivedKeyword, string p_sModeOfOperation)
        {
            Result l_enmResult = Result.Success;
            try
            {
                // The new order is one past the current row count, so rules are numbered in the
                // order they are added; with two rows, a new rule gets order 3.
                int l_iRuleOrder = 1;
                if (p_dTableRuleForDerivedKeyword.Rows.Count > NullDefault.IntDefault)
                {
                    l_iRuleOrder = p_dTableRuleForDerivedKeyword.Rows.Count + 1;
                }

                // Add mode is matched against the literal ADD after upper-casing, while modify
                // uses m_MODIFY; any other mode changes no row.
                if (p_sModeOfOperation.ToUpper().Equals("ADD"))
                {
                    // The order value is written twice. The rule's DataType enum is stored as its
                    // integer so that later code can compare it through Converter.CastToInt.
                    p_dTableRuleForDerivedKeyword.Rows.Add(NullDefault.IntDefault, p_objRule.RuleKey, p_objRule.Name, p_objRule.Signature, l_iRuleOrder, (int)p_objRule.DataType, 1, NullDefault.StringDefault, l_iRuleOrder);
                }
                else if (p_sModeOfOperation.ToUpper().Equals(m_MODIFY))
                {
                    object l_objRuleIdentity = GetStateValue(m_SVRuleIdentity);
                    if (l_objRuleIdentity != null)
                    {
                        int l_iSelectedRowIdentityKey = Converter.CastToInt(l_objRuleIdentity);
                        // Modify keeps the row's identity and order but replaces the rule key,
                        // name and data type, and sets the display text to the rule's signature
                        // until the parameter step rebuilds it. If no row has that identity,
                        // nothing changes and the result stays success.
                        DataRow[] l_selectedRow = p_dTableRuleForDerivedKeyword.Select(" gcIdentityKey=" + l_iSelectedRowIdentityKey);
                        if (l_selectedRow.Length > NullDefault.IntDefault)
                        {
                            l_selectedRow[0]["gcBaseRuleKey"] = p_objRule.RuleKey;
                            l_selectedRow[0]["gcDerivedKeywordRuleName"] = p_objRule.Name;
                            l_selectedRow[0]["gcDerivedRuleTextDisplay"] = p_objRule.Signature;
                            l_selectedRow[0]["gcDerivedKeywordRuleDataType"] = p_objRule.DataType;
                            l_selectedRow[0].Table.AcceptChanges();
                        }
                        p_dTableRuleForDerivedKeyword.AcceptChanges();
                    }
                    else
                    {
                        l_enmResult += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error, "Null State Value found in SaveRuleInformationInDataTable().");
                    }
                }
                p_dTableRuleForDerivedKeyword.AcceptChanges();
            }
            catch (Exception ex)
            {
                l_enmResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ex.Message);
            }
            return l_enmResult;
        }



        /// <summary>
        /// Sets p_bValid by test-converting the value to the named data type and discarding the
        /// converted value. A value containing KW_ is not converted and counts as valid.
        /// </summary>
        private Result CheckDataType(object p_objParamValue, string p_sParamDataType, out bool p_bValid)
        {
            Result l_enmResult = Result.Success;
            p_bValid = true;
            if (!p_objParamValue.ToString().Contains("KW_"))
            {
                try
                {
                    // Type names are matched case-insensitively. Any name not listed skips
                    // conversion, and the value then counts as valid.
                    switch (p_sParamDataType.ToLower())
                    {
                        case "string":
                        case "text":
                            Converter.CastToString(p_objParamValue);
                            break;

                        case "int":
                        case "integer":
                            // For a string value, Convert.ToInt32 accepts only whole numbers: 12
                            // passes, while 12.5 or abc throws and marks the value invalid.
                            System.Convert.ToInt32(p_objParamValue);
                            break;

                        case "datetime":
                            // String values are parsed using the current culture's date formats.
                            System.Convert.ToDateTime(p_objParamValue);
                            break;

                        case "currency":
                        case "float":
                        case "double":
                            System.Convert.ToDouble(p_objParamValue);
                            break;

                        case "boolean":
                            // For a string, only True or False in any letter case converts; 1 or
                            // yes throws and marks the value invalid.
                            System.Convert.ToBoolean(p_objParamValue);
                            break;
                    }
                }
                catch (Exception)
                {
                    // Every conversion failure ends here: the value is marked invalid, the
                    // InValidDatatype message is shown, and the Result carries whatever
                    // DisplayMessage returns.
                    p_bValid = false;
                    l_enmResult += DisplayMessage("InValidDatatype", "Derived Keyword", null);
                }
            }
            else
            {
                p_bValid = true;
            }
            return l_enmResult;
        }

        /// <summary>
        /// This method will validate before we save the record
        /// </summary>
        /// <param name="p_objDerivedKeyword"></param>
        /// <param name="p_dTableDerivedKeywordRule"></param>
        /// <param name="p_sKeywordOperation"></param>
        /// <param name="p_bValid"></param>
        /// <returns></returns>
        private Result ValidateSave(IDerivedKeyword p_objDerivedKeyword, DataTable p_dTableDerivedKeywordRule, string p_sKeywordOperation, out bool p_bValid)
        {
            Result l_enmResult = Result.Success;
            p_bValid = true;
            // The pop-up flag is read once and then cleared, so a set flag blocks only this call.
            // That call returns invalid with no checks and no message, and the next call validates
            // normally.
            object l_objIsMsgPopUpOnChange = this.GetStateValue(m_SVIsMsgPopUpOnChange);
            bool l_bIsMsgPopUpOnChange = false;
            if (l_objIsMsgPopUpOnChange != null)
            {
                l_bIsMsgPopUpOnChange = (bool)l_objIsMsgPopUpOnChange;
                this.ClearStateValue(m_SVIsMsgPopUpOnChange);
            }
            if (l_bIsMsgPopUpOnChange == false)
            {
                //when modify operation then execution order will retrive from database then no need to change record execution order because of the 
                //delete insert the record has been happening
                if (p_sKeywordOperation.Equals("Modify"))
                {
                    // In modify mode the self-reference check runs only when the derived keyword
                    // collection component holds no more than NullDefault.IntDefault items.
                    IDerivedKeywordCollection l_objDerivedKeywordCollection = this.CompList.GetByID(m_DERIVEDKEYWORDCOLLECTION) as IDerivedKeywordCollection;
                    if (l_objDerivedKeywordCollection != null)
                    {
                        if (l_enmResult.IsSuccess && l_objDerivedKeywordCollection.Count <= NullDefault.IntDefault)
                        {
                            // The keyword's rules are loaded in execution order, and the first
                            // rule's first parameter value is compared with the keyword itself. A
                            // derived keyword whose chain starts from its own keyword is rejected.
                            l_enmResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();
                            IDerivedKeywordRule l_objFirstDerivedKeywordRule = p_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule;
                            IDerivedKeywordRuleParameterValue l_objFirstParamValue = l_objFirstDerivedKeywordRule.DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue;
                            if (l_objFirstParamValue.BaseKeyword.KeywordKey == p_objDerivedKeyword.Keyword.KeywordKey)
                            {
                                p_bValid = false;
                                l_enmResult += DisplayMessage("SameBaseKeywordDerivedKeyword", "Derived Keyword", null);
                            }
                        }
                    }
                    else
                    {
                        l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeywordCollection object is NULL in ValidateSave.");
                    }
                }
                // p_bValid is cleared only by a failed check. An error Result, such as a missing
                // collection component, skips the remaining checks and leaves p_bValid true, so
                // callers need to test both.
                if (l_enmResult.IsSuccess)
                {
                    if (p_bValid)
                    {
                        // The search keyword edit box is cleared before the rule checks, even when
                        // those checks then fail.
                        l_enmResult += this.SetControlValueContaining(m_SEARCHKEYWORDEditBox, NullDefault.StringDefault);
                        if (p_dTableDerivedKeywordRule.Rows.Count == NullDefault.IntDefault)
                        {
                            p_bValid = false;
                            l_enmResult += DisplayMessage("RequiredRulesForDerivedKeyword", "Derived Keyword", null);
                        }
                        if (p_bValid && p_dTableDerivedKeywordRule.Rows.Count > NullDefault.IntDefault)
                        {
                            // The keyword's declared type comes from the ddDKDataType drop-down,
                            // parsed by member name into KeywordDataType. The chain's return type
                            // is the data type stored on the last rule row.
                            int l_iDerivedKeywordDataType = (int)Enum.Parse(typeof(KeywordDataType), Converter.CastToString(this.GetControlValueContaining("ddDKDataType")));
                            int l_iRTNType = Converter.CastToInt(p_dTableDerivedKeywordRule.Rows[p_dTableDerivedKeywordRule.Rows.Count - 1]["gcDerivedKeywordRuleDataType"]);
                            bool l_bForImport = Converter.StringToBoolean(Converter.CastToString(this.GetControlValueContaining(m_FORImportCheckBox)));
                            // For import, the type of the first rule's first-parameter base
                            // keyword, the last rule's type and the drop-down type must all be
                            // equal; if any one differs, the save fails. Without import, only the
                            // last rule's type must match the drop-down.
                            if (l_bForImport)
                            {
                                l_enmResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();
                                IDerivedKeywordRule l_objDerivedKeywordRule = (IDerivedKeywordRule)p_objDerivedKeyword.DerivedKeywordRules[0];
                                IDerivedKeywordRuleParameterValue l_objDerivedKeywordRuleParamValue = (IDerivedKeywordRuleParameterValue)l_objDerivedKeywordRule.DerivedKeywordRuleParameterValues[0];
                                int l_iBaseKeywordDataType = (int)l_objDerivedKeywordRuleParamValue.BaseKeywordInterface.DataType;
                                if (l_iBaseKeywordDataType != l_iRTNType || l_iBaseKeywordDataType != l_iDerivedKeywordDataType)
                                {
                                    p_bValid = false;
                                    l_enmResult += DisplayMessage("DerivedTypeNotMatchForImport", "Derived Keyword", null);
                                }
                            }
                            else if (l_iRTNType != l_iDerivedKeywordDataType)
                            {
                                p_bValid = false;
                                l_enmResult += DisplayMessage("DerivedReturnNotMatch", "Derived Keyword", null);
                            }

                        }
                    }
                }
            }
            else
            {
                p_bValid = false;
            }


            return l_enmResult;
        }

        /// <summary>
        /// This method is to get derived keyword and its rule and parameter information
        /// </summary>
        /// <param name="p_objDerivedKeyword"></param>
        /// <param name="p_dTableDerivedKeywordRule"></param>
        /// <param name="p_dTableDerivedKeywordRuleParam"></param>
        /// <returns></returns>
        private Result GetDerivedKeywordRuleAndParameter(IDerivedKeyword p_objDerivedKeyword, DataTable p_dTableDerivedKeywordRule, DataTable p_dTableDerivedKeywordRuleParam)
        {
            Result l_enmResult = Result.Success;
            // The keyword's rule collection is cleared first, so each call rebuilds it entirely
            // from the two tables, in the rule table's row order.
            l_enmResult += p_objDerivedKeyword.DerivedKeywordRules.Clear();
            if (l_enmResult.IsSuccess)
            {
                foreach (DataRow dr in p_dTableDerivedKeywordRule.Rows)
                {
                    IDerivedKeywordRule l_objDerivedKeywordRule = this.NewComponent(m_DERIVEDKEYWORDRULEMoniker, this.CurrentUser) as IDerivedKeywordRule;
                    if (l_objDerivedKeywordRule != null)
                    {
                        // A stored key is copied only when it is greater than 1; otherwise the new
                        // component's own key is left as it is.
                        if (Converter.CastToInt(dr["gcDerivedRuleKey"]) > 1)
                        { l_objDerivedKeywordRule.DerivedKeywordRuleKey = Converter.CastToInt(dr["gcDerivedRuleKey"]); }

                        l_objDerivedKeywordRule.Rule.RuleKey = Converter.CastToInt(dr["gcBaseRuleKey"]);
                        l_objDerivedKeywordRule.Order = Converter.CastToInt(dr["gcDerivedRuleOrder"]);
                        l_objDerivedKeywordRule.Usage = Converter.CastToString(dr["gcDerivedKeywordUsage"]);
                        l_objDerivedKeywordRule.Signature = Converter.CastToString(dr["gcDerivedRuleTextDisplay"]);

                        // Parameter rows are matched to their rule through gcIdentityKey, the link
                        // that SaveRuleParamInformationInDataTable writes.
                        DataRow[] l_selectedDerivedKWRuleParamRow = p_dTableDerivedKeywordRuleParam.Select("gcIdentityKey = " + Converter.CastToInt(dr["gcIdentityKey"]));
                        if (l_selectedDerivedKWRuleParamRow.Length > NullDefault.IntDefault)
                        {
                            foreach (DataRow dr2 in l_selectedDerivedKWRuleParamRow)
                            {
                                IDerivedKeywordRuleParameterValue l_objDerivedKWRuleParamValue = this.NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker, this.CurrentUser) as IDerivedKeywordRuleParameterValue;
                                if (l_objDerivedKWRuleParamValue != null)
                                {
                                    if (Converter.CastToInt(dr2["gcDerivedRuleParamKey"]) > 1)
                                    { l_objDerivedKWRuleParamValue.DERIVEDKEYWORDRULEPARAMETEKey = Converter.CastToInt(dr2["gcDerivedRuleParamKey"]); }

                                    l_objDerivedKWRuleParamValue.DerivedKeywordRule.Rule.RuleKey = Converter.CastToInt(dr2["gcSelectedRuleKey"]);
                                    l_objDerivedKWRuleParamValue.RuleParameter.RuleParameterKey = Converter.CastToInt(dr2["gcRuleParameterKey"]);
                                    l_objDerivedKWRuleParamValue.Value = Converter.CastToString(dr2["gcParameterValue"]);

                                    // Each parameter value is also looked up as a keyword by name,
                                    // and the key of the keyword found becomes the parameter's
                                    // base keyword. The LoadByID result is added to the total, so
                                    // a failed lookup stops the parameter loop.
                                    IKeywordSetup l_base_keyword = this.NewComponent(m_KEYWORDMoniker) as IKeywordSetup;
                                    l_base_keyword.Name = l_objDerivedKWRuleParamValue.Value;
                                    l_enmResult += l_base_keyword.LoadByID();
                                    l_objDerivedKWRuleParamValue.BaseKeyword.KeywordKey = l_base_keyword.KeywordKey;
                                    l_enmResult += l_objDerivedKeywordRule.DerivedKeywordRuleParameterValues.Add(l_objDerivedKWRuleParamValue);
                                }
                                else
                                {
                                    l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeywordRuleParmeterValue object is null in GetDerivedKeywordRuleAndParameter.");
                                }
                                // A failure breaks out of the parameter loop and keeps this rule
                                // from being added. The outer loop itself breaks only when adding
                                // a rule fails.
                                if (!l_enmResult.IsSuccess)
                                    break;
                            }
                        }
                        if (l_enmResult.IsSuccess)
                        {
                            l_enmResult += p_objDerivedKeyword.DerivedKeywordRules.Add(l_objDerivedKeywordRule);
                            if (!l_enmResult.IsSuccess)
                                break;
                        }
                    }
                    else
                    {
                        l_enmResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeywordRule object is null in GetDerivedKeywordRuleAndParameter");
                    }

                }
            }
            return l_enmResult;
        }
    }
}
