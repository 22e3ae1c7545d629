using System;
using System.Data;
using System.Resources;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.UI;
using Welririx.Core.Data;
using Welririx.Core.Business;
using System.IO;
namespace Welririx.Core.DataInput
{
	/// <summary>
	/// This applet gets a directory File search.Users are allowed to select a particular File.
	/// </summary>	
	public class DirectoryFileSearchApplet : ChildVisualApplet
	{
        #region Constants
        private const string    m_PAGE = "/FileFolderSearch/DirectoryFileSearch.aspx"; //HN_PAGE_MARKER_DO_NOT_REMOVE
        private const string    m_DIRECTORIESTree="/FileFolderSearch/DirectoryFileTree.ascx"; 
        private const string    m_SVEnablePath= "EnablePath";  
        private const string    m_SVReturnPathMode= "ReturnPathMode";   
        private const string    m_SVDirectoryPath= "DirectoryPath";    
        private const string    m_DIRECTORIESContainer= "uccDirectories";       
        private const string    m_TREEControl= "trDirectories";       
        private const string    m_EBDIRECTORYPath= "ebDirectoryPath";       
        private const string    m_GRIDFiles= "grdFiles";           
        private const string    m_INVALIDDirectoryPath= "INVALIDDirectoryPath";           
        private const string    m_UNAUTHORIZEDAccessException= "UNAUTHORIZEDAccessException";
        #endregion

        #region Result Codes
        ///<summary>
        /// The list of possible return result codes for the implemeted functionality.
        ///</summary>
        public struct AppletResultCodes
        {
            /// <summary>
            /// Couldnot Get the Tree Control State
            /// </summary>
            public const long NOTreeState = 4;
            /// <summary>
            /// Generic A Result Failure 
            /// </summary>
            public const long NOTAResultFailure = 100;
            /// <summary>
            /// Members initialization failed.
            /// </summary>
            public static long NULLComponent=0;
            /// <summary>
            /// Failure in performing the requested operation.
            /// </summary>
            public static long FAILEDOperation=1;
            /// <summary>
            /// GridState was Null.
            /// </summary>
            public static long NULLGridState=2;
            /// <summary>
            /// Specified Component was NOT FOUND.
            /// </summary>
            public static long NOTFOUNDControl=3;
            /// <summary>
            /// Invalid Directory.
            /// </summary>
            public const long InValidDirectory = 100;
        }
        #endregion
        /// <summary>
        /// Gets the PageUrl property of the Applet
        /// </summary>
        /// <returns>the URL of the Popup page as a string</returns>
        protected override String PageUrl
        {
            // The popup URL is the applet's PagePath followed by the page's relative path.
            get { return PagePath + m_PAGE; }
        }
        /// <summary>
        /// The InitView method should be called by the Web Client to position the applet popup and store 
        /// the instance data.
        /// </summary>
        /// <returns>A Result object, indicating the success or failure of the call.</returns>
        public Result InitView(string p_sDirectoryPath,bool p_bEnablePath,string p_sReturnPathMode)
		{
            Result res = Result.Success;
            // Save instance attributes
            SaveStateValue(m_SVEnablePath, p_bEnablePath);  
            SaveStateValue(m_SVReturnPathMode, p_sReturnPathMode); 
            SaveStateValue(m_SVDirectoryPath, p_sDirectoryPath);   
			// Open as Modal Window.
            res = OpenModalWindow(this.PageUrl, 1200, 820, "DirectorySearch");
            return res;
        }
        #region Protected Methods
        /// <summary>
        /// This Method is automatically called after the Web method and event has been invoked. It clears all State values
        /// which were saved in the applet earlier.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // These keys must match the three saved in InitView; the base cleanup runs after them.
            ClearStateValue(m_SVEnablePath);
            ClearStateValue(m_SVReturnPathMode);
            ClearStateValue(m_SVDirectoryPath);
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Called after InitView has been called.
        /// </summary>
        /// <returns>A Result object, indicating the success or failure of the call.</returns>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            res = base.InitialLoad();
            string sDirectory=NullDefault.StringDefault;
            // Retrieve Instance attributes.
            object EnablePath = GetStateValue(m_SVEnablePath);
            // A null EnablePath means no InitView state is held for this view; nothing is loaded
            // and success is returned.
            if (EnablePath != null)
            {
                // The stored value is read back as object, so it goes through a string before the
                // boolean conversion.
                bool bEnableText = Converter.StringToBoolean(Converter.CastToString(EnablePath));  // Get Enable Value.

                sDirectory = Converter.CastToString(GetStateValue(m_SVDirectoryPath)); //Get Path Value

                EditBox ebPath = FindControl(m_EBDIRECTORYPath) as EditBox;

                if (ebPath != null)
                {
                    ebPath.Text = sDirectory;
                    ebPath.Enabled = bEnableText;
                }
                else
                {
                    res += new Result(
                        this,
                        AppletResultCodes.NOTFOUNDControl,
                        ResultSeverity.Severe,
                        "Control ebDirectoryPath NOT FOUND in InitialLoad()");
                }
                // Append a '\' to directory path if not done by user.
                if (sDirectory.Trim().Length > 0 )
                {
                    if (!sDirectory.EndsWith("\\")  && ! sDirectory.EndsWith("/"))
                    {
                        // The separator turns "C:" into "C:\", the drive root, rather than the
                        // drive's current directory. It also gives every path passed on a single
                        // trailing separator, which OnClickUp and the relative path in
                        // LoadFilesInGrid count on.
                        sDirectory = sDirectory + Path.DirectorySeparatorChar;
                    }
                    //SwapView Tree User Control.
                    res += this.SwapPageInContainer(m_DIRECTORIESTree);
                    if (res.IsSuccess) // Swap view worked.
                    {
                        // populate Root Directory Node into Tree only as RootID and RootPath will be same.
                        if (sDirectory.EndsWith(@"C:\") || sDirectory.EndsWith(@"C:/"))
                        {
                            res += LoadDirectoriesInTree(sDirectory, true);
                        }
                        else
                        {
                            res += LoadDirectoriesInTree(sDirectory, true);
                        }
                        if (res.IsSuccess)
                        {
                            res += LoadFilesInGrid(sDirectory);                    // load grid with the root node files.
                        }
                        // InValidDirectory and NOTAResultFailure are both 100, so a failed load
                        // that LoadDirectoriesInTree has already reported to the user ends here as
                        // success.
                        if (res.Code == AppletResultCodes.NOTAResultFailure)
                        {
                            res = Result.Success;
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// This method sets the button by default onclick of the grid record Double click
        /// </summary>
        /// <returns></returns>
        public override Result DefaultSelectRule()
        {
            // The values go back in this order: file name, absolute path, relative path. Each is
            // empty when no row is selected.
            return CloseModalView(
                     new object[] 
                {
                    GetSelectedFile("FILENAME"), GetSelectedFile("ABSOLUTEPATH"), GetSelectedFile("RELATIVEPATH")
                }

                );
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Called on OnDoubleRowCick Event
        /// </summary>
        /// <returns></returns>
        public Result OnDblClickSendSelectedRecord()
        {
            return CloseModalView(
                new object[] 
                {
                    GetSelectedFile("FILENAME"), GetSelectedFile("ABSOLUTEPATH"), GetSelectedFile("RELATIVEPATH")

                });
        }
        ///<summary>
        /// Method is called when User Clicks Search Button.
        ///</summary>
        ///<returns> A Result object, indicating the success or failure of the call.</returns>
        public Result OnClickSearch()
        {
            Result res = Result.Success;
            object oValue = GetControlValueContaining(m_EBDIRECTORYPath);   //Get EditBox Text
            if (oValue != null)
            {
                string sNewDirectoryPath = Converter.CastToString(oValue);

                if (sNewDirectoryPath.Trim().Length > 0)
                {
                    // Append a '\' to directory path if not done by user.
                    if (! sNewDirectoryPath.EndsWith("\\") && !sNewDirectoryPath.EndsWith("/"))
                    {
                        // Same rule as in InitialLoad: "C:" becomes the root "C:\", and the path
                        // ends in one separator.
                        sNewDirectoryPath = sNewDirectoryPath + Path.DirectorySeparatorChar;
                    }
                    res += SwapPageInContainer(m_DIRECTORIESTree);//SwapView Tree User Control
                    if (res.IsSuccess) // Swap view worked.
                    {
                        res += LoadDirectoriesInTree(sNewDirectoryPath, true);    // populate Root Directory Node into Tree.
                        if (res.IsSuccess)
                        {
                            res += LoadFilesInGrid(sNewDirectoryPath);                // load grid with the root node files.               
                        }
                        // Code 100 also stands for InValidDirectory, which has already been shown
                        // to the user, so it is turned into success.
                        if (res.Code == AppletResultCodes.NOTAResultFailure)
                        {
                            res = Result.Success;
                        }
                    }
                }
            }
            return res;
        }
       
        ///<summary>
        /// Tells whether a path is the directory or lies below it; a blank directory stands for the root of the current drive.
        ///</summary>
        ///<param name="p_sPath"> Path to look at.</param>
        ///<param name="p_sDirectory"> Directory the path must stay in.</param>
        ///<returns>true if the path is in the directory.</returns>
        internal static bool IsInDirectory(string p_sPath, string p_sDirectory)
        {
            string l_sDirectory = Converter.CastToString(p_sDirectory);
            if (l_sDirectory.Trim() == NullDefault.StringDefault)
            {
                // A blank stored directory, as when InitView got none, sets the limit to the root
                // of the current directory's drive.
                l_sDirectory = Path.GetPathRoot(Environment.CurrentDirectory);
            }
            l_sDirectory = Path.GetFullPath(l_sDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Both paths are brought to full form with exactly one trailing separator before the
            // ordinal prefix test. For example, directory "C:\data" becomes "C:\data\":
            // "C:\data\sub" starts with it, but "C:\database" (as "C:\database\") does not.
            // GetFullPath resolves ".." first, so "C:\data\..\x" is judged as "C:\x". The
            // comparison is case-sensitive.
            return (Path.GetFullPath(p_sPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(l_sDirectory, StringComparison.Ordinal);
        }
       
        #endregion
        #region TreeEvents
        /// <summary>
        /// Called when theuser expands a directory Node
        /// </summary>
        /// <returns>A Result object, indicating the success or failure of the call.</returns>
        public Result OnExpandNode()
        {
            Result res = Result.Success;

            string strSelectedNodeID = NullDefault.StringDefault;
            // Get Node ID for the selected node and save it.
            res += GetNodeIDForSelectedNode(out strSelectedNodeID);
            if (res.IsSuccess)
            {
                //Update Tree based on node just action node selected.
                res += LoadDirectoriesInTree(strSelectedNodeID,false);
                if (res.IsSuccess)
                {
                    // Set the value on EditBox
                    res+=SetControlValueContaining(m_EBDIRECTORYPath, strSelectedNodeID);
                }
            }
            return res;
        }

        /// <summary>
        /// Load Files in the Grid when User clicks on Directory node.
        /// </summary>
        /// <returns>A Result object, indicating the success or failure of the call.</returns>
        public Result OnClickNode()
        {
            Result res = Result.Success;
            string strSelectedNodeID = NullDefault.StringDefault;
            res += GetNodeIDForSelectedNode(out strSelectedNodeID);
            if (res.IsSuccess)
            {
                res += LoadFilesInGrid(strSelectedNodeID);
            }
            return res;
        }
        #endregion
        #region Up Button Event.
        ///<summary>
        /// Creates an array of the desired size with the same element type and copies over as many elements as fit.
        ///</summary>
        ///<param name="p_arrOriginalArray">The array to resize.</param>
        ///<param name="p_iDesiredSize">The size of the new array.</param>
        ///<returns> new array</returns>
        public static System.Array Redim(System.Array p_arrOriginalArray, int p_iDesiredSize)
        {
            // Elements past p_iDesiredSize are dropped, and new slots hold the element type's
            // default. For example, int [1,2,3] resized to 5 gives [1,2,3,0,0], and resized to 2
            // gives [1,2].
            try
            {
                // Retieve the size of array elements
                Type tArrType = p_arrOriginalArray.GetType().GetElementType();

                // Create a new array of specified size and type
                System.Array aNewArray = System.Array.CreateInstance(tArrType, p_iDesiredSize);

                // Copy the original Array
                System.Array.Copy(p_arrOriginalArray, 0, aNewArray, 0, System.Math.Min(p_arrOriginalArray.Length, p_iDesiredSize));

                // Return the new Array
                return aNewArray;
            }
            catch (Exception exp)
            {
                // throw; keeps the stack trace, so callers see the original error: a null array
                // fails at GetType, and a negative size fails in CreateInstance.
                throw;
            }
        }

        ///<summary>
        /// Method is called when User Clicks Up Button to Go Up one level.
        ///</summary>
        ///<returns> A Result object, indicating the success or failure of the call.</returns>
        public Result OnClickUp()
        {
            Result res = Result.Success;

            object oValue = GetControlValueContaining(m_EBDIRECTORYPath);
            string sGetdirectoryPath = NullDefault.StringDefault;
            try
            {

                if (oValue != null)   //Get EditBox Text
                {
                    sGetdirectoryPath = Converter.CastToString(oValue);

                    if (sGetdirectoryPath.Trim().Length > 0)
                    {
                        if (sGetdirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            // For example, "C:\a\b\" loses its trailing separator and becomes
                            // "C:\a\b". The next line cuts at the last separator, giving "C:\a",
                            // and the separator added below gives "C:\a\". Only
                            // Path.DirectorySeparatorChar is looked for.
                            sGetdirectoryPath = sGetdirectoryPath.Substring(0, sGetdirectoryPath.LastIndexOf(Path.DirectorySeparatorChar));
                        }
                        // If no separator is left, as with "C:" after stripping a drive root,
                        // LastIndexOf returns -1 and Substring throws. The catch turns that into
                        // NOTAResultFailure, and the else branch returns success with nothing
                        // reloaded.
                        sGetdirectoryPath = sGetdirectoryPath.Substring(0, sGetdirectoryPath.LastIndexOf(Path.DirectorySeparatorChar)).Trim();
                    }
                }
            }
            catch(Exception e)
            {
                res = new Result(this,AppletResultCodes.NOTAResultFailure,ResultSeverity.Severe,e.Message);
            }
            if (res.IsSuccess)
            {
                res += this.SwapPageInContainer(m_DIRECTORIESTree);
                sGetdirectoryPath = sGetdirectoryPath + Path.DirectorySeparatorChar;
                res += LoadDirectoriesInTree(sGetdirectoryPath, true); // populate Root Directory Node into Tree.
                if (res.IsSuccess)
                {
                    res += LoadFilesInGrid(sGetdirectoryPath);                // load grid with the root node files.
                    if (res.IsSuccess)
                    {
                        // if The update of PATH is set success save the value to the refreshed Directory
                        // else no need to set the PATH back to its original value.
                        res += SetControlValueContaining(m_EBDIRECTORYPath, sGetdirectoryPath);
                    } 
                }
                // Code 100 covers both NOTAResultFailure and InValidDirectory; either way the user
                // has already seen a message.
                if (res.Code == AppletResultCodes.NOTAResultFailure)
                {
                    res = Result.Success;
                }
            } 
            else
            {
                //We dont have any data, so make the status success and just continue.
                res = Result.Success;
            }
            return res;
        }
        #endregion
        #region Private Methods
        ///<summary>
        /// Method to populates a Single Root Directory node into the Tree.
        ///</summary>
        ///<param name="p_sNodeId"> Path of the directory.</param>
        ///<param name="p_IsRoot">If this is root then Storeit as Root.</param>
        ///<returns>A Result object, indicating the success or failure of the call.</returns>
        private Result LoadDirectoriesInTree(string p_sNodeId,bool p_IsRoot)
        {
            Result res = Result.Success;

            // if p_IsRoot is true then it is searching for the first time Else save with action node id
            string strDirectoryRoot = p_IsRoot ? "Root" : p_sNodeId;

            try
            {
                // Only the directory the applet was opened on, and those below it, are listed.
                if (!IsInDirectory(p_sNodeId, Converter.CastToString(GetStateValue(m_SVDirectoryPath))))
                {
                    throw new UnauthorizedAccessException();
                }
                // Populates a Tree with all Directories.
                string[] sDirectories = System.IO.Directory.GetDirectories(p_sNodeId, "*", System.IO.SearchOption.TopDirectoryOnly);
                // Only one level is listed; deeper levels load when the user expands a node,
                // through OnExpandNode.
                for (int i = 0, n = sDirectories.Length; i < n; i++)
                {

                    //DirectoryInfo to get directory details
                    System.IO.DirectoryInfo sDirInfo = new System.IO.DirectoryInfo(sDirectories[i]);
                    if (sDirInfo != null)
                    {

                        // OnExpandNode and OnClickNode later use the selected node's id as a
                        // directory path.
                        TreeNodeWeb newTreeNode = new TreeNodeWeb(sDirInfo.FullName, sDirInfo.Name);
                        if (newTreeNode != null)
                        {
                            // Try to find if the Current Directory has any sub Directory if  not set MightHaveChildren to
                            // false so that the Expand node will bot be present.
                            try
                            {
                                // A directory that cannot be listed throws here. The empty catch
                                // keeps the node with its default MightHaveChildren, and the loop
                                // goes on to the next directory.
                                string[] Directories = System.IO.Directory.GetDirectories(sDirInfo.FullName, "*", System.IO.SearchOption.TopDirectoryOnly);
                                // Try if there are directories in this folder
                                if (Directories.Length == 0)
                                {
                                    //disable expand folder icon
                                    newTreeNode.MightHaveChildren = false;
                                }
                            }
                            catch
                            {
                                // No Directories do Nothing.
                            }
                            // On a fresh load the parent id is "Root", which the first level of
                            // nodes hangs from. On expand it is the expanded node's id, which is
                            // the path passed in.
                            res += base.Page.AddCommand(new CmdAddTreeNode(this.GetDecoratedName(m_TREEControl), strDirectoryRoot, newTreeNode));
                            
                        }
                    }
                }
            }
            catch (System.IO.DirectoryNotFoundException exe)
            {
                // DirectoryNotFound, DriveNotFound and FileNotFound derive from IOException, so
                // these catches must stay above the IOException one; C# rejects a catch that an
                // earlier catch already covers.
                res += DisplayMessage(m_INVALIDDirectoryPath,m_EBDIRECTORYPath);
                res += new Result(this, AppletResultCodes.InValidDirectory, ResultSeverity.Severe, "Directory Not Found.");
            }
            catch (System.IO.DriveNotFoundException exe)
            {
                res += DisplayMessage(m_INVALIDDirectoryPath,m_EBDIRECTORYPath);
                res += new Result(this, AppletResultCodes.InValidDirectory, ResultSeverity.Severe, "Drive Not Found.");
            }
            catch (System.IO.FileNotFoundException exe)
            {
                res += DisplayMessage(m_INVALIDDirectoryPath,m_EBDIRECTORYPath);
                res += new Result(this, AppletResultCodes.InValidDirectory, ResultSeverity.Severe, "File Not Found.");
            }
            catch (System.UnauthorizedAccessException exe)
            {
                res = res + this.OpenMessageBox(
					ServerApplication.Strings.LoadLocalString(
                    m_UNAUTHORIZEDAccessException,
					this,
					p_sNodeId), CmdShowMessageBox.MessageBoxType.Warning);
                // This catch assigns rather than adds, so the method returns only this
                // InValidDirectory result with the exception's message; the message box result is
                // dropped.
                res = new Result(this, AppletResultCodes.InValidDirectory, ResultSeverity.Severe, exe.Message);
            }
            catch (System.IO.IOException exe)
            {
                res += this.DisplayMessage("NOFile",m_EBDIRECTORYPath);
                res += new Result(this, AppletResultCodes.InValidDirectory, ResultSeverity.Severe, "File Not Found.");
            }
            catch (Exception exe)
            {
                res += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Severe, exe.Message);
            }
            return res;
        }
        ///<summary>
        /// Method to populates all the files into a Grid so that the user can select a file. 
        ///</summary>
        ///<param name="p_sNodeId"> Path of the directory.</param>
        ///<returns>A Result object, indicating the success or failure of the call.</returns>
        private Result LoadFilesInGrid(string p_sNodeId)
        {
            Result res = Result.Success;
            Grid grdToPopulate = FindControl(this.GetDecoratedName(m_GRIDFiles)) as Grid;
            GridState grdState = GetControlValueContaining(this.GetDecoratedName(m_GRIDFiles)) as GridState;
            // Either the posted grid state or the grid control is enough; when both exist, the
            // state is filled.
            if (grdState != null || grdToPopulate != null)
            {
                DataTable datatable = new DataTable();
                datatable.Columns.Add(new System.Data.DataColumn("gcFileName", typeof(string)));
                datatable.Columns.Add(new System.Data.DataColumn("gcAbsolutePath", typeof(string)));
                datatable.Columns.Add(new System.Data.DataColumn("gcRelativePath", typeof(string)));
                try
                {
                    // This is the same limit as in LoadDirectoriesInTree: the path must be the
                    // directory saved by InitView or lie below it.
                    if (!IsInDirectory(p_sNodeId, Converter.CastToString(GetStateValue(m_SVDirectoryPath))))
                    {
                        throw new UnauthorizedAccessException();
                    }
                    string[] sFiles = System.IO.Directory.GetFiles(p_sNodeId, "*", System.IO.SearchOption.TopDirectoryOnly);
                    if (sFiles != null)
                    {
                        for (int i = 0, n = sFiles.Length; i < n; i++)
                        {
                            System.IO.FileInfo FileInfo = new System.IO.FileInfo(sFiles[i].ToString());
                            if (FileInfo != null)
                            {
                                DataRow datarow = datatable.NewRow();
                                datarow["gcFileName"] = FileInfo.Name;
                                datarow["gcAbsolutePath"] = FileInfo.FullName;
                                // FileName only is required - RelativePath is filePath except root
                                if (FileInfo.DirectoryName.Length >= p_sNodeId.Length)
                                {
                                    // Only the top directory is listed, so this comes out empty.
                                    // For example, node "C:\data\" (8 characters) and file
                                    // "C:\data\a.txt" give DirectoryName "C:\data" (7 characters),
                                    // so the else branch is taken. A tree node id "C:\data" gives
                                    // Substring(7) of "C:\data", which is also empty.
                                    datarow["gcRelativePath"] = FileInfo.DirectoryName.Substring(p_sNodeId.Length);
                                }
                                else
                                {
                                    datarow["gcRelativePath"] = NullDefault.StringDefault;
                                }
                                datatable.Rows.Add(datarow);
                            }
                        }
                        if (grdState != null)
                        {
                            grdState.AddData(datatable);
                        }
                        else if (grdToPopulate != null)
                        {
                            grdToPopulate.AddData(datatable);
                        }
                    }
                }
                catch (System.IO.DirectoryNotFoundException exe)
                {
                    // These catches show a message and add only the result of showing it, so a
                    // missing directory does not by itself fail the call. The unauthorized catch
                    // below keeps not even that result.
                    res += DisplayMessage(m_INVALIDDirectoryPath,m_EBDIRECTORYPath);
                }
                catch (System.IO.DriveNotFoundException exe)
                {
                    res += DisplayMessage(m_INVALIDDirectoryPath,m_EBDIRECTORYPath);
                }
                catch (System.IO.FileNotFoundException exe)
                {
                    res += DisplayMessage(m_INVALIDDirectoryPath,m_EBDIRECTORYPath);
                }
                catch (System.UnauthorizedAccessException exe)
                {
                    this.OpenMessageBox(
						ServerApplication.Strings.LoadLocalString(
						m_UNAUTHORIZEDAccessException,
						this,
						p_sNodeId), CmdShowMessageBox.MessageBoxType.Warning);
                }
                catch (Exception exe)
                {
                    res += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Severe, exe.Message);
                }
            }
            else
            {
                res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Severe, "Unable to find Grid/GridState named grdFiles in LoadFilesInGrid().");
            }
            return res;
        }
        ///<summary>
        /// Method to get NodeId(Path) of the selected Node.
        ///</summary>
        ///<param name="p_sSelectedNodeID"> out parameter contains the Path of currently selected Node.</param>
        ///<returns>A Result object, indicating the success or failure of the call.</returns>
        private Result GetNodeIDForSelectedNode(out string p_sSelectedNodeID)
        {
            Result res = Result.Success;

            p_sSelectedNodeID = NullDefault.StringDefault;
            string strActionNodeID = NullDefault.StringDefault;
            // The direct cast throws InvalidCastException if the tree holds some other type. A
            // null value gives NOTreeState and leaves the id empty.
            TreeSelectionState tSelState = (TreeSelectionState)GetControlValueContaining(m_TREEControl);
            if (tSelState != null)
            {
                strActionNodeID = tSelState.ActionNodeId;
            }
            else
            {
                res += new Result(this, AppletResultCodes.NOTreeState, ResultSeverity.Severe, "Tree State couldnot be get in GetNodeIDForSelectedNode().");
            }
            //Pass the out parameter
            p_sSelectedNodeID = strActionNodeID;
            return res;
        }
        ///<summary>
        /// This method swaps view Tree User control in Main Page User control container.
        ///</summary>
        ///<param name="p_sPageName"> User Control Name to be swaped.</param>
        ///<returns>A Result object, indicating the success or failure of the call.</returns>
        private Result SwapPageInContainer(string p_sPageName)
        {
            Result res = Result.Success;
            res += this.SwapView(m_DIRECTORIESContainer, this.PagePath + @"/" + p_sPageName);
            return res;
        }

        /// <summary>
        /// Gets the Column value which should be sent as a return value.
        /// </summary>
        /// <param name="sReturnFilePathMode">Fiel to be Returned.</param>
        /// <returns>the Column value as a string</returns>
        private string GetSelectedFile(string sReturnFilePathMode)
        {
            string strColumnValue = NullDefault.StringDefault;
            object ogrid = GetControlValueContaining(m_GRIDFiles); //Get Grid
            if (ogrid != null)
            {
                GridState grd = ogrid as GridState;
                // Every selected row is visited and the last one's value wins. With no selection,
                // or an unknown mode, the empty default is returned.
                foreach (GridState.GridRow Row in grd.SelectedRows)
                {
                    // ToUpper makes the mode case-insensitive.
                    if (sReturnFilePathMode.ToUpper().Equals("FILENAME"))
                    {
                        strColumnValue = Converter.CastToString(Row.Cells["gcFileName"].Value);
                    }
                    if (sReturnFilePathMode.ToUpper().Equals("ABSOLUTEPATH"))
                    {
                        strColumnValue = Converter.CastToString(Row.Cells["gcAbsolutePath"].Value);
                    }
                    if (sReturnFilePathMode.ToUpper().Equals("RELATIVEPATH"))
                    {
                        strColumnValue = Converter.CastToString(Row.Cells["gcRelativePath"].Value);
                    }
                }
            }
            return strColumnValue;
        }

        /// <summary>
        /// This Method is used to Display the Message to User based on the Label Type (ie: Message or Validation Message)
        /// </summary>
        /// <param name="p_sMsgID">MessageId</param>
        /// <param name="p_sControlId">Target Control</param>
        /// <returns>A Result object, indicating the success or failure of the call.</returns>
        private Welririx.Core.Result DisplayMessage(string p_sMsgID, string p_sControlId)
        {
            Result res = Result.Success;

            string sMessage = p_sMsgID;
            // sMessage starts as the message id and is passed by ref; nothing is shown when
            // LoadLocalString fails.
            res += ServerApplication.Strings.LoadLocalString(ref sMessage, this, p_sMsgID);
            object oControl = this.FindControl(p_sControlId);
            // If the control is found, the text is shown in a warning box; otherwise it is sent as
            // a validation message to the decorated control name.
            if (oControl != null)
            {
                if (res.IsSuccess)
                {
                    res += this.OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.Warning);
                }
            }
            else
            {
                if (res.IsSuccess)
                {
                    res += this.Page.AddCommand(
                        new CmdSetValidationMsg(
                            this.GetDecoratedName(p_sControlId),
                            sMessage));
                }
            }
            return res;
        }

        #endregion
    }//End of class DirectoryFileSearchApplet
}
