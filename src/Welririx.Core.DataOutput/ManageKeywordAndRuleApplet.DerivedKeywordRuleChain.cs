/*
 * Keeps two page-state DataTables that describe the chain of rules for a derived keyword. The rule
 * table has one row per rule, with its order, signature text and usage. The parameter table links
 * to rule rows through the same gcIdentityKey, which the code treats as the rule's 1-based
 * position. Deleting a rule removes its rows from both tables and renumbers the rules after it
 * through RearrangeRuleValues. It then rebuilds the chained usage text and pushes it to the
 * edDerivedKeywordText control. Keys of rules that already have a gcDerivedRuleKey are queued in
 * state lists through SaveRuleInSession. Other methods fill the parameter grid for an add or
 * modify, open the create view, and carry a base keyword change into the first rule.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput{
   public partial class ManageKeywordAndRuleApplet : ChildVisualApplet{

      #region Section - Private methods

      #region Method - GetDerivedKeywordUsedAsParameter

      /// <summary>
      /// Adds one row to the table for each rule that uses this rule's keyword as a parameter: the
      /// using keyword's name, the text "&lt;this keyword&gt; -&gt; &lt;rule name&gt;", and the
      /// using derived keyword's key. The table must already have three columns in that order.
      /// Example: keyword A used by rule R of keyword B adds (B, "A -&gt; R", key of B). The method
      /// always returns success; an exception from Rows.Add is not caught.
      /// </summary>
      private Result GetDerivedKeywordUsedAsParameter(IDerivedKeywordRule p_objDKRule, DataTable p_dtDerivedKeywords){
         Result lcrResult = Result.Success;
         IDerivedKeywordRuleCollection lcDKRuleColl = p_objDKRule.DerivedKeyword.Keyword.UseAsDerivedKeywordParameter;
         if(lcDKRuleColl.Count == 0){
            return lcrResult;
         }
         foreach(IDerivedKeywordRule lcDRule in lcDKRuleColl){
            p_dtDerivedKeywords.Rows.Add(new object[3] {lcDRule.DerivedKeyword.Keyword.Name, 
               p_objDKRule.DerivedKeyword.Keyword.Name + " -> " + lcDRule.Rule.Name,lcDRule.DerivedKeyword.DerivedKeywordKey});
         }
         return lcrResult;
      }
      #endregion
      /// <summary>
      /// Deletes from the Derived Keyword Rule
      /// </summary>
      /// <param name="p_iDeletedRuleKey"></param>
      /// <param name="p_dTableRule"></param>
      /// <returns></returns>
      #region Method - DeleteRule
      private Result DeleteRule(int p_iDeletedRuleKey, DataTable p_dTableRule){
         // The deleted rule is found by its identity key, meaning its position in the chain. Its
         // rows are removed from the rule table and the parameter table. The rules after it are
         // renumbered, and the usage string is rebuilt. Both tables are saved back to state.
         Result lcrResult = Result.Success;
         try{
            //Get the row that has to be deleted.
            DataRow[] drRows = p_dTableRule.Select(" gcIdentityKey = " + p_iDeletedRuleKey);
            // Without the derived keyword component nothing is deleted, and only an error result
            // is returned.
            IDerivedKeyword lcDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
            if (lcDerivedKeyword != null){
               foreach (DataRow lcdrRow in drRows){
                  // The identity key is read before the row is deleted, because a deleted and
                  // accepted row can no longer be read. RearrangeRuleValues needs this position.
                  int liIdKey = Converter.CastToInt(lcdrRow["gcIdentityKey"]);
                  int liDRKey = Converter.CastToInt(lcdrRow["gcDerivedRuleKey"]);
                  int liOrder = Converter.CastToInt(lcdrRow["gcDerivedRuleOrder"]);
                  //In case the rule key is > 0, then it is an existing rule already saved, hence delete it.
                  if (liDRKey > NullDefault.IntDefault)
                     lcrResult += SaveRuleInSession(liDRKey, "Delete");
                  // SaveRuleInSession always returns success here, so this check only skips the
                  // removal when an earlier error is already in the result.
                  if (lcrResult.IsSuccess){
                     lcdrRow.Delete();
                     // Committing the delete at once makes Rows.Count and the row indexes reflect
                     // only the remaining rules. RearrangeRuleValues relies on both.
                     lcdrRow.Table.AcceptChanges();
                     object loDerivedParamAsObj = this.GetStateValue(m_SVDTDerivedRuleParameter);
                     if (loDerivedParamAsObj != null){
                        DataTable dtParameterParam = (DataTable)loDerivedParamAsObj;
                        // A rule's parameter rows carry the same gcIdentityKey as the rule, so
                        // they are removed with it.
                        DataRow[] deletedRow = dtParameterParam.Select(" gcIdentityKey = " + p_iDeletedRuleKey);
                        foreach (DataRow ldrRow in deletedRow){
                           ldrRow.Delete();
                        }
                        dtParameterParam.AcceptChanges();
                        // A row count above NullDefault.IntDefault takes the renumber-and-rebuild
                        // path. Otherwise the usage text and its control are cleared.
                        if (p_dTableRule.Rows.Count > NullDefault.IntDefault){
                           // Rows are shifted only when a rule followed the deleted one. Example:
                           // with 3 rules, deleting identity 2 leaves 2 rows, and 2 <= 2, so the
                           // row at position 2 is renumbered. Deleting identity 3 gives 3 > 2, so
                           // nothing is shifted.
                           if (liIdKey <= p_dTableRule.Rows.Count){
                              lcrResult += RearrangeRuleValues(lcDerivedKeyword, p_dTableRule, dtParameterParam, liIdKey);
                           }
                           if (lcrResult.IsSuccess){
                              dtParameterParam.AcceptChanges();
                              p_dTableRule.AcceptChanges();
                              //save in session
                              //Load rules into derived keyword for via rules as it builds the usage faster.
                              //derived keyword or generic keyword object has no relation with either rules ot paramters.
                              SaveStateValue(m_SVDTDerivedRule, p_dTableRule);
                              SaveStateValue(m_SVDTDerivedRuleParameter, dtParameterParam);
                              // The rules are reloaded so that DerivedKeywordRules[0] is the first
                              // rule in execution order. That rule's first parameter supplies the
                              // base keyword that starts the usage.
                              lcrResult += lcDerivedKeyword.LoadRulesInExecutionOrder();
                              IDerivedKeywordRule lcLoadDRule = lcDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule;
                              ServerApplication.NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker, base.CurrentUser);
                              string lsUsage = NullDefault.StringDefault;
                              if (lcLoadDRule.DerivedKeywordRuleParameterValues.Count > NullDefault.IntDefault){
                                 lcrResult += lcLoadDRule.LoadParametersInOrder();
                                 // The usage starts with the base keyword and adds " -> " plus
                                 // each remaining row's usage, in row order. Example: base "Sales"
                                 // with row usages "Sum" and "Round" gives "Sales -> Sum ->
                                 // Round".
                                 lsUsage = (lcLoadDRule.DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue).BaseKeywordInterface.Name;
                              }
                              foreach (DataRow lcdrAddRows in p_dTableRule.Rows)
                                 lsUsage += " -> " + Converter.CastToString(lcdrAddRows["gcDerivedKeywordUsage"]);
                              lcDerivedKeyword.Usage = lsUsage;
                              lcrResult += SetControlValueContaining("edDerivedKeywordText", lsUsage);
                           }
                        }
                        else{
                           lcDerivedKeyword.Usage = NullDefault.StringDefault;
                           lcrResult += SetControlValueContaining("edDerivedKeywordText", NullDefault.StringDefault);
                        }
                     }
                     else{
                        lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRuleParameter statevalue object is null in DeleteRule.");
                     }
                  }
               }
            }
            else{
               lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword object is null in DeleteRule.");
            }
         }
         catch (Exception loEx){
            // An exception becomes a FAILEDLoad error, but rows already deleted or renumbered
            // before the throw stay changed in the tables.
            lcrResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, loEx.Message);
         }
         return lcrResult;
      }
      #endregion
      /// <summary>
      /// In case there is a delete or edit done then, have to rearrange the rest of the rows again, so that there is no unnecessary
      /// gap in the Order column.
      /// </summary>
      /// <param name="p_objDerivedKeyword"></param>
      /// <param name="p_dTableRule"></param>
      /// <param name="p_dtRuleParam"></param>
      /// <param name="p_iIdentityKey"></param>
      /// <returns></returns>
      #region Method - RearrangeRuleValues
      private Result RearrangeRuleValues(IDerivedKeyword p_objDerivedKeyword, DataTable p_dTableRule, DataTable p_dtRuleParam, int p_iIdentityKey){
         // For positions i from p_iIdentityKey to Rows.Count (1-based), each row's order and
         // identity are lowered by one. Parameter rows that carried the old identity i+1 are
         // relabelled to i. Example: rules with identities 1, 2, 3 and rule 2 deleted. At i=2 the
         // old rule 3 becomes identity 2, and its parameters labelled 3 become 2.
         Result lcrResult = Result.Success;
         for (int i = p_iIdentityKey; i <= p_dTableRule.Rows.Count; i++){
            try{
               //Decrease the order and Identity of the Rule by 1
               p_dTableRule.Rows[i - 1]["gcDerivedRuleOrder"] = Converter.CastToInt(p_dTableRule.Rows[i - 1]["gcDerivedRuleOrder"]) - 1;
               p_dTableRule.Rows[i - 1]["gcIdentityKey"] = Converter.CastToInt(p_dTableRule.Rows[i - 1]["gcIdentityKey"]) - 1;
               //Decrease all the parameters for the rule that is next rule than the rule in argument i.
               int irule = i + 1;
               string DisplayText = Converter.CastToString(p_dTableRule.Rows[i - 1]["gcDerivedRuleTextDisplay"]);
               // The row now at position i had identity i+1 before the deletion, so its parameters
               // are found under i+1.
               DataRow[] drRuleParam = p_dtRuleParam.Select(" gcIdentityKey = " + irule);
               for (int j = 1; j <= drRuleParam.Length; j++){
                  drRuleParam[j - 1]["gcIdentityKey"] = i;
                  // Only the first parameter of the rule that moved into the deleted slot is
                  // rewired. It used to take the deleted rule's output. It now takes the previous
                  // rule's name (i > 1) or the derived keyword's base keyword (i == 1).
                  if (i == p_iIdentityKey && j == 1){
                     if (i>1){
                        drRuleParam[j - 1]["gcParameterValue"] = p_dTableRule.Rows[i - 2]["gcDerivedKeywordRuleName"];
                        // The signature text has the form Name(p1,...). The first parameter is the
                        // text between "(" and the first ",". For example, "Add(Old,5)" with the
                        // new value "R1" becomes "Add(R1,5)".
                        int iFirstParamPos = DisplayText.IndexOf("(", 0);
                        int iDelimPos = DisplayText.IndexOf(",", iFirstParamPos + 1);
                        if (iDelimPos > NullDefault.IntDefault){
                           string sFirstParam = DisplayText.Substring(iFirstParamPos + 1, iDelimPos - iFirstParamPos - 1);
                           DisplayText = DisplayText.Replace("(" + sFirstParam, "(" + Converter.CastToString(drRuleParam[j - 1]["gcParameterValue"]));
                        }
                        else{//AEIOU(x)
                           // With a single parameter the text ends at the last ")". For example,
                           // "Neg(Old)" becomes "Neg(R1)".
                           iDelimPos = DisplayText.LastIndexOf(")");
                           string sFirstParam = DisplayText.Substring(iFirstParamPos + 1, iDelimPos - iFirstParamPos - 1);
                           DisplayText = DisplayText.Replace("(" + sFirstParam, "(" + Converter.CastToString(drRuleParam[j - 1]["gcParameterValue"]));
                        }
                     }
                     else if(i==1){
                        // The rules are reloaded so that index 0 is the first rule in execution
                        // order. Its first parameter value names the base keyword that now feeds
                        // this rule.
                        lcrResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();
                        drRuleParam[j - 1]["gcParameterValue"] = ((p_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule).DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue).BaseKeywordInterface.Name;
                        //Now replace the first parameter with the new value
                        int iFirstParamPos = DisplayText.IndexOf("(", 0);
                        int iDelimPos = DisplayText.IndexOf(",", iFirstParamPos + 1);
                        if (iDelimPos > NullDefault.IntDefault){
                           string sFirstParam = DisplayText.Substring(iFirstParamPos + 1, iDelimPos - iFirstParamPos - 1);
                           lcrResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();
                           DisplayText = DisplayText.Replace("(" + sFirstParam, "(" + ((p_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule).DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue).BaseKeywordInterface.Name);
                        }
                        else{//AEIOU(x)
                           iDelimPos = DisplayText.LastIndexOf(")");
                           string sFirstParam = DisplayText.Substring(iFirstParamPos + 1, iDelimPos - iFirstParamPos - 1);
                           lcrResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();
                           DisplayText = DisplayText.Replace("(" + sFirstParam, "(" + ((p_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule).DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue).BaseKeywordInterface.Name);
                        }
                     }
                  }
               }
               // The display text is written back on every pass, even when the parameter rewiring
               // did not run and the text is unchanged.
               p_dTableRule.Rows[i - 1]["gcDerivedRuleTextDisplay"] = DisplayText;
               // Renumbered rows with a gcDerivedRuleKey above 1 are added to the edited-rule list
               // in state.
               if (Converter.CastToInt(p_dTableRule.Rows[i - 1]["gcDerivedRuleKey"]) > 1){
                  SaveRuleInSession(Converter.CastToInt(p_dTableRule.Rows[i - 1]["gcDerivedRuleKey"]), "Edit");
               }
            }
            catch(Exception loEx){
               // The try is inside the loop, so a failing row adds an error and the loop goes on
               // with the next positions.
               lcrResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, loEx.Message);
            }
         }
         return lcrResult;
      }
      #endregion

      #region Method - CreateTempSchema
      /// <summary>
      /// Adds the eight columns, in the order the modify branch of LoadSelectRulePage builds its
      /// row arrays. Adding a column name that already exists throws in DataColumnCollection; that
      /// error is returned as a FAILEDOperation result instead of being thrown.
      /// </summary>
      private Result CreateTempSchema(DataTable p_dTableKeywords){
         Result lcrResult = Result.Success;
         try{
            p_dTableKeywords.Columns.Add(new DataColumn("gcSelectedRuleKey", typeof(Int32)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcRuleParameterKey", typeof(Int32)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcParameterOrder", typeof(Int32)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcParameterType", typeof(String)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcParameterName", typeof(String)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcIsKeyword", typeof(String)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcParameterValue", typeof(String)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcIdentityKey", typeof(Int32)));
         }
         catch (Exception LocalException){
            lcrResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, LocalException.Message);
         }
         return lcrResult;
      }
      #endregion
      #region Method - LoadSelectRulePage
      /// <summary>
      /// Fills the selected-rule parameter grid and the first-parameter data type dropdown for the
      /// current rule operation. The operation and the rule table come from state. A missing
      /// dropdown, operation or rule table adds an error, which skips all grid loading.
      /// </summary>
      private Result LoadSelectRulePage(){
         Result lcrResult = Result.Success;
         DataTable dtAddedRules = new DataTable();
         string sOperation = NullDefault.StringDefault;
         object currentValue = this.GetStateValue(m_SVDTDerivedRule);
         object oOperation = this.GetStateValue(m_SVRuleOperation);
         DropDownBox ddFirstParameterDatatype = FindControl("ddFirstParameterDatatype") as DropDownBox;
         if (ddFirstParameterDatatype == null){
            lcrResult += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "ddFirstParameterDatatype not found in LoadSelectRulePage");
         }
         if (oOperation != null){
            sOperation = Converter.CastToString(oOperation);
         }
         else{
            lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVRuleOperation is NULL in LoadSelectRulePage");
         }
         if (currentValue != null){
            dtAddedRules = (DataTable)currentValue;
         }
         else{
            lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRule is NULL in LoadSelectRulePage");
         }
         if (lcrResult.IsSuccess){
            // When adding a rule, its first parameter is the output of the previous rule, which is
            // the last row of the rule table. For the very first rule it is the derived keyword's
            // base keyword instead.
            if (sOperation.Equals(m_ADD)){
               //In ADD operation when the first rule is created, there exists  no previous rows, hence need to ll it up as it is not being populated as in MODIFY operation
               if (dtAddedRules.Rows.Count > NullDefault.IntDefault){
                  // Enum.GetName turns the stored data type value into its KeywordDataType member
                  // name for the dropdown.
                  ddFirstParameterDatatype.SelectedText = Enum.GetName(typeof(KeywordDataType), dtAddedRules.Rows[dtAddedRules.Rows.Count - 1]["gcDerivedKeywordRuleDataType"]);
                  DataTable dtVariableParam = new DataTable();
                  dtVariableParam.Columns.Add(new DataColumn("gcSelectedRuleKey", typeof(Int32)));
                  dtVariableParam.Columns.Add(new DataColumn("gcRuleParameterKey", typeof(Int32)));
                  dtVariableParam.Columns.Add(new DataColumn("gcParameterOrder", typeof(Int32)));
                  dtVariableParam.Columns.Add(new DataColumn("gcParameterType", typeof(String)));
                  dtVariableParam.Columns.Add(new DataColumn("gcParameterName", typeof(String)));
                  dtVariableParam.Columns.Add(new DataColumn("gcIsKeyword", typeof(String)));
                  dtVariableParam.Columns.Add(new DataColumn("gcParameterValue", typeof(String)));
                  // The grid gets one fixed source row: keys and order 1, parameter name "src",
                  // marked as a keyword, with the previous rule's name as its value. This table
                  // has seven columns and no identity key.
                  dtVariableParam.Rows.Add(new Object[] {
                        1,1,1,Enum.GetName(typeof(KeywordDataType), dtAddedRules.Rows[dtAddedRules.Rows.Count-1]["gcDerivedKeywordRuleDataType"]),"src","Y",dtAddedRules.Rows[dtAddedRules.Rows.Count-1]["gcDerivedKeywordRuleName"]});
                  Grid grdSelectedRuleParameter = FindControl("grdSelectedRuleParameter") as Grid;
                  grdSelectedRuleParameter.AddData(dtVariableParam);
               }
               else{//The  first rule, so will have to take the first paramter of the derived keyword that has been selected.
                  IDerivedKeyword lcDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
                  IDerivedKeywordRuleParameterValue lcDerivedKeywordRuleParameterValue = CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue;
                  if (lcDerivedKeyword != null){
                     // The data type and name are taken from the parameter-value component. The
                     // branch checks only that the derived keyword is present.
                     ddFirstParameterDatatype.SelectedText = SetSelectRuleFirstParameterDataType(lcDerivedKeywordRuleParameterValue.BaseKeywordInterface.DataType.ToString());
                     Grid grdSelectedRuleParameter = FindControl("grdSelectedRuleParameter") as Grid;
                     DataTable dtVariableParam = new DataTable();
                     dtVariableParam.Columns.Add(new DataColumn("gcSelectedRuleKey", typeof(Int32)));
                     dtVariableParam.Columns.Add(new DataColumn("gcRuleParameterKey", typeof(Int32)));
                     dtVariableParam.Columns.Add(new DataColumn("gcParameterOrder", typeof(Int32)));
                     dtVariableParam.Columns.Add(new DataColumn("gcParameterType", typeof(String)));
                     dtVariableParam.Columns.Add(new DataColumn("gcParameterName", typeof(String)));
                     dtVariableParam.Columns.Add(new DataColumn("gcIsKeyword", typeof(String)));
                     dtVariableParam.Columns.Add(new DataColumn("gcParameterValue", typeof(String)));
                     dtVariableParam.Rows.Add(new Object[] {
                        1,1,1,lcDerivedKeywordRuleParameterValue.BaseKeywordInterface.DataType.ToString(),"src","Y",lcDerivedKeywordRuleParameterValue.BaseKeywordInterface.Name});
                     grdSelectedRuleParameter.AddData(dtVariableParam);
                  }
                  else{
                     lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword object is NULL in LoadSelectRulePage");
                  }
               }
            }
            //For Modify operation, have to load the parameters already selected from the record that is being modified.
            else if (sOperation.ToUpper().Equals(m_MODIFY)){
               // m_SVRuleIdentity holds the identity key of the rule row being modified. The same
               // key selects that rule's parameter rows below.
               int iModifiedRecordKey = Converter.CastToInt(GetStateValue(m_SVRuleIdentity));
               DataRow[] drSelectedRow = dtAddedRules.Select("gcIdentityKey = " + iModifiedRecordKey);
               if (dtAddedRules.Rows.Count > NullDefault.IntDefault){
                  // The row count is checked, but the first row of the Select result is read
                  // directly, so the identity must match a row.
                  ddFirstParameterDatatype.SelectedText = Enum.GetName(typeof(KeywordDataType), drSelectedRow[0]["gcDerivedKeywordRuleFirstParamDataType"]);
               }
               try{
                  DataTable dtSelectRuleParam = new DataTable();
                  lcrResult += CreateTempSchema(dtSelectRuleParam);
                  object loSelectedRuleParameterAsObj = this.GetStateValue(m_SVDTDerivedRuleParameter);
                  if (loSelectedRuleParameterAsObj != null){
                     DataTable dtSelectedRuleParam = (DataTable)loSelectedRuleParameterAsObj;
                     DataRow[] drAddedParamRows = dtSelectedRuleParam.Select("gcIdentityKey = " + iModifiedRecordKey);
                     foreach (DataRow lcdrParamRow in drAddedParamRows){
                        // Parameter values that start with "KW_" are flagged "Y" (keyword) and all
                        // others "N". The state columns gcRuleParameterOrder, Type and Name map
                        // onto the grid's gcParameterOrder, Type and Name.
                        if (Converter.CastToString(lcdrParamRow["gcParameterValue"]).StartsWith("KW_")){
                           dtSelectRuleParam.Rows.Add(new Object[] {
                            lcdrParamRow["gcSelectedRuleKey"],lcdrParamRow["gcRuleParameterKey"],lcdrParamRow["gcRuleParameterOrder"],
                            lcdrParamRow["gcRuleParameterType"],lcdrParamRow["gcRuleParameterName"],"Y",lcdrParamRow["gcParameterValue"],
                            lcdrParamRow["gcIdentityKey"]});
                        }
                        else{
                           dtSelectRuleParam.Rows.Add(new Object[] {
                            lcdrParamRow["gcSelectedRuleKey"],lcdrParamRow["gcRuleParameterKey"],lcdrParamRow["gcRuleParameterOrder"],
                            lcdrParamRow["gcRuleParameterType"],lcdrParamRow["gcRuleParameterName"],"N",lcdrParamRow["gcParameterValue"],
                            lcdrParamRow["gcIdentityKey"]});
                        }
                     }
                     dtSelectRuleParam.AcceptChanges();
                     Grid grdSelectedRuleParameter = FindControl("grdSelectedRuleParameter") as Grid;
                     if (grdSelectedRuleParameter != null){
                        lcrResult += grdSelectedRuleParameter.AddData(dtSelectRuleParam);
                     }
                     else{
                        lcrResult += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "grdSelectedRuleParameter not found in LoadSelectRulePage");
                     }
                  }
                  else{
                     lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRuleParameter is NULL in LoadSelectRulePage");
                  }
               }
               catch (Exception loEx){
                  lcrResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, loEx.Message);
               }
            }
         }
         return lcrResult;
      }
      #endregion
      #region Method - DisplayCreateDerivedKeywordPage
      /// <summary>
      /// Switches the applet to Add mode and stores the selected keyword tree node. The node
      /// supplies the new derived keyword's category. The method then sets the navigation buttons
      /// and loads the create and comment views. Each step runs only while the result is still a
      /// success.
      /// </summary>
      private Result DisplayCreateDerivedKeywordPage(){
         Result lcrResult = Result.Success;
         //First have to change the operation mode as Add and load the next usercontrol.
         SaveStateValue(m_SVOperationMode, m_ADD);
         String sCategory = NullDefault.StringDefault;
         String sNodeId = NullDefault.StringDefault;
         lcrResult += GetSelectedNodeId(m_KEYWORDTree, out sNodeId);
         if (lcrResult.IsSuccess){
            SaveStateValue(m_SVNodeId, sNodeId);
         }
         if (lcrResult.IsSuccess){
            // A node id that starts with the derived keyword category prefix is split on the
            // delimiter stored in state. The second part becomes the category. For example, with
            // delimiter '|', "<prefix>|Finance" gives "Finance". Other nodes leave the category at
            // StringDefault. The unboxing cast requires that state value to be stored as a char.
            if (sNodeId.StartsWith(m_DerivedKeywordCategoryId))
               sCategory = sNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter))[1];
            IDerivedKeyword lcDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
            if (lcDerivedKeyword != null){
               lcDerivedKeyword.Category = sCategory;
            }
            else{
               lcrResult += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Derived Keyword object from CompList in DisplayCurrentPage.");
            }
            if (lcrResult.IsSuccess){
               //Disable the Save and Cancel
               lcrResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
               lcrResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
               lcrResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);
            }
            if (lcrResult.IsSuccess){
               lcrResult += SwapView(m_RIGHTPAGEUcc, PagePath + "/CreateDerivedKeyword.ascx");
            }
            if (lcrResult.IsSuccess){
               //This will initialize the Derived Keyword Textbox.
               lcrResult += SetControlValueContaining(GetDecoratedName("ebBaseKeyword"), NullDefault.StringDefault);
            }
            if (lcrResult.IsSuccess){
               lcrResult += SwapView(GetDecoratedName(m_COMMENTUcc), PagePath + "/DerivedKeywordComment.ascx");
            }
            if (lcrResult.IsSuccess){
               // The comments control is looked up after the comment view has been loaded into the
               // page.
               HTMLComments htmComments = FindControl("htmComments") as HTMLComments;
               if (htmComments != null){
                  htmComments.Enabled = true;
               }
               else{
                  lcrResult += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Commnets Control not found in DisplayModifyDerivedKeywordPage.");
               }
            }
         }
         return lcrResult;
      }
      #endregion

      #region Method - SetBaseKeywordRuleValues
      /// <summary>
      /// Carries a new base keyword into the rule chain. If the base keyword's data type changed,
      /// the whole chain is dropped. The rules are cleared from both tables, the usage and the
      /// grid, and existing rules are queued for deletion in modify mode. Otherwise, if parameters
      /// exist, only the first rule's first parameter, signature and usage are rewritten.
      /// </summary>
      private Result SetBaseKeywordRuleValues(int p_iBaseKeyword, String p_sBaseKeyword, bool p_bIsBaseKeywordDataTypeChange){
         Result lcrResult = Result.Success;
         DataTable dtRuleForDerivedKeyword = new DataTable();
         DataTable dtDerivedRuleParam = new DataTable();
         GridState grdRuleTemp = GetControlValueContaining("grdRule") as GridState;
         object currentValueForRule = this.GetStateValue(m_SVDTDerivedRule);
         // When no table is in state, an empty new DataTable is used, so the clearing and saving
         // below still work.
         if (currentValueForRule != null){
            dtRuleForDerivedKeyword = (DataTable)currentValueForRule;
         }
         object currentValueForRuleParam = this.GetStateValue(m_SVDTDerivedRuleParameter);
         if (currentValueForRuleParam != null){
            dtDerivedRuleParam = (DataTable)currentValueForRuleParam;
         }
         IDerivedKeyword lcDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
         IDerivedKeywordRuleParameterValue lcDerivedKeywordRuleParameterValue = CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue;
         if (lcDerivedKeywordRuleParameterValue != null){
            lcDerivedKeywordRuleParameterValue.BaseKeywordInterface.KeywordKey = p_iBaseKeyword;
            lcDerivedKeywordRuleParameterValue.BaseKeyword.KeywordKey = p_iBaseKeyword;
         }
         object loOperationAsObj = this.GetStateValue(m_SVOperationMode);
         // The result is always a success at this point, so this only reports a missing operation
         // mode.
         if (lcrResult.IsSuccess && loOperationAsObj == null){
            lcrResult += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "KEYWORDOPERATION State value is NULL in SetBaseKeywordRuleValues.");
         }
         if (lcrResult.IsSuccess){
            if (p_bIsBaseKeywordDataTypeChange){
               // Only in modify mode can rules already have database keys, so only then are they
               // queued for deletion before the rows are cleared.
               if (Converter.CastToString(loOperationAsObj).ToUpper().Equals("MODIFY")){
                  //Iterate through the datatable and mark all the rules for deletion. 
                  foreach (DataRow lcdrRow in dtRuleForDerivedKeyword.Rows){
                     if (Converter.CastToInt(lcdrRow["gcDerivedRuleKey"]) > NullDefault.IntDefault)
                        lcrResult += SaveRuleInSession(Converter.CastToInt(lcdrRow["gcDerivedRuleKey"]), "Delete");
                  }
               }
               dtRuleForDerivedKeyword.Rows.Clear();
               dtDerivedRuleParam.Rows.Clear();
               dtRuleForDerivedKeyword.AcceptChanges();
               dtDerivedRuleParam.AcceptChanges();
               lcrResult += SetControlValueContaining("edDerivedKeywordText", NullDefault.StringDefault);
               // Without the rule grid the tables and state are still cleared, but nothing is
               // refreshed on screen.
               if (grdRuleTemp != null){
                  lcrResult += grdRuleTemp.AddData(dtRuleForDerivedKeyword);
                  lcrResult += grdRuleTemp.Refresh(true);
               }
               SaveStateValue(m_SVDTDerivedRule, dtRuleForDerivedKeyword);
               SaveStateValue(m_SVDTDerivedRuleParameter, dtDerivedRuleParam);
            }
            else if (dtDerivedRuleParam.Rows.Count > NullDefault.IntDefault){
               // With an empty parameter table there is no first parameter to rewrite, so nothing
               // changes.
               lcrResult += SetRuleSignatureAndUsage(lcDerivedKeyword, dtRuleForDerivedKeyword, dtDerivedRuleParam, p_sBaseKeyword);
               if (lcrResult.IsSuccess && grdRuleTemp != null){
                  lcrResult += grdRuleTemp.AddData(dtRuleForDerivedKeyword);
                  if (lcrResult.IsSuccess){
                     lcrResult += grdRuleTemp.Refresh(true);
                  }
               }
            }
         }
         return lcrResult;
      }
      #endregion
      #region Method - SaveRuleInSession
      /// <summary>
      /// Appends the key to an ArrayList kept in state. An operation of exactly "Delete"
      /// (case-sensitive) uses the deleted-rule list; any other string uses the edited-rule list.
      /// The list is created on first use and saved back each time. The method always returns
      /// success.
      /// </summary>
      private Result SaveRuleInSession(int p_iDerivedRuleKey, string p_sOperation){
         Result lcrResult = Result.Success;
         ArrayList alRule = new ArrayList();
         object currentValue;
         if (p_sOperation.Equals("Delete")){
            currentValue = this.GetStateValue(m_SVDeletedRule);
         }
         else{
            currentValue = this.GetStateValue(m_SVEditedRule);
         }
         if (currentValue != null){
            alRule = (ArrayList)currentValue;
         }
         // Duplicates are not checked, so editing rule 7 twice leaves [7, 7] in the edited list.
         alRule.Add(p_iDerivedRuleKey);
         if (p_sOperation.Equals("Delete")){
            this.SaveStateValue(m_SVDeletedRule, alRule);
         }
         else{
            this.SaveStateValue(m_SVEditedRule, alRule);
         }
         return lcrResult;
      }
      #endregion
      #region Method - SetRuleSignatureAndUsage
      /// <summary>
      /// Changes things only when the first parameter row differs from the new base keyword name.
      /// Row 0 of each table is taken as the first rule and its first parameter, so both tables
      /// must be non-empty.
      /// </summary>
      private Result SetRuleSignatureAndUsage(IDerivedKeyword p_objDerivedKeyword, DataTable p_dTableRuleForDerivedKeyword, DataTable p_dtDerivedRuleParam, string p_sBaseKeywordName){
         Result lcrResult = Result.Success;
         if (Converter.CastToString(p_dtDerivedRuleParam.Rows[0]["gcParameterValue"]) != p_sBaseKeywordName){
            p_dtDerivedRuleParam.Rows[0]["gcParameterValue"] = p_sBaseKeywordName;
            p_dtDerivedRuleParam.AcceptChanges();

            string sKeywordSignature = Converter.CastToString(p_dTableRuleForDerivedKeyword.Rows[0]["gcDerivedRuleTextDisplay"]);

            int iFirstParamPos = sKeywordSignature.IndexOf("(", 0);
            int iDelimPos = sKeywordSignature.IndexOf(",", iFirstParamPos + 1);

            string sNewUsage = p_objDerivedKeyword.Usage;
            if (iDelimPos > NullDefault.IntDefault){
               // Keeps the text up to "(", inserts the new name, and keeps everything from the
               // first ",". For example, "Sum(Old,2)" with "New" becomes "Sum(New,2)".
               sKeywordSignature = sKeywordSignature.Substring(0, iFirstParamPos + 1) + p_sBaseKeywordName + sKeywordSignature.Substring(iDelimPos);
               p_dTableRuleForDerivedKeyword.Rows[0]["gcDerivedRuleTextDisplay"] = sKeywordSignature;
            }
            else{//AEIOU(x)
               // With one parameter the cut point is the last ")". For example, "Sum(Old)" becomes
               // "Sum(New)".
               iDelimPos = sKeywordSignature.LastIndexOf(")");
               sKeywordSignature = sKeywordSignature.Substring(0, iFirstParamPos + 1) + p_sBaseKeywordName + sKeywordSignature.Substring(iDelimPos);
               p_dTableRuleForDerivedKeyword.Rows[0]["gcDerivedRuleTextDisplay"] = sKeywordSignature;
            }
            p_dTableRuleForDerivedKeyword.AcceptChanges();
            //save in session
            //derived keyword or generic keyword object has no relation with either rules ot paramters.

            this.SaveStateValue(m_SVDTDerivedRule, p_dTableRuleForDerivedKeyword);
            this.SaveStateValue(m_SVDTDerivedRuleParameter, p_dtDerivedRuleParam);

            // A rule that already has a database key is queued as edited so the new signature is
            // saved later.
            if (Converter.CastToInt(p_dTableRuleForDerivedKeyword.Rows[0]["gcDerivedRuleKey"]) > 0){
               SaveRuleInSession(Converter.CastToInt(p_dTableRuleForDerivedKeyword.Rows[0]["gcDerivedRuleKey"]), "Edit");
            }

            if (sNewUsage.Length>NullDefault.IntDefault){
               // The old base keyword is the text before the first "->", minus the space before
               // it. Example: for "Old -> Sum", "->" is at index 4, so Substring(0, 3) is "Old",
               // and "Old -> " is replaced by "New -> ". A usage without "->" is left unchanged.
               int iBaseKeywordPos = sNewUsage.IndexOf("->", 0);
               if (iBaseKeywordPos > NullDefault.IntDefault){
                  string sOldBaseKeyword = sNewUsage.Substring(0, iBaseKeywordPos - 1);
                  sNewUsage = sNewUsage.Replace(sOldBaseKeyword + " -> ", p_sBaseKeywordName + " -> ");

                  p_objDerivedKeyword.Usage = sNewUsage;

                  lcrResult += SetControlValueContaining(GetDecoratedName("edDerivedKeywordText"), sNewUsage);
               }
            }
         }
         return lcrResult;
      }
      #endregion
      #endregion


   }
}
