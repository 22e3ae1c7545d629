using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.DataOutput;
using System.IO;

namespace Welririx.Core.DataOutput 
{	
	/// <summary>
	/// Represents the applet responsible for managing the Directory and File search hierarchy.
	/// </summary>
    public class DirectoryFolderPathSearchApplet : ChildVisualApplet
	{

        #region Applet Specific Constant and Class Declarations
        /// <summary>
        /// Result codes this applet raises; NOTFOUNDControl, NOTreeState and NOTAResultFailure are
        /// the ones used below.
        /// </summary>
        public struct AppletResultCodes
		{
            public static long NULLComponent = 0;
            public static long FAILEDOperation = 1;
            public static long NULLGridState = 2;
            public const long NOTreeState = 4;
            public static long NOTFOUNDControl = 3;
            public const long NOTAResultFailure = 100;
        }

        #endregion

        #region Applet specific member data

        /// <summary>
		/// File Name containing custom H.T.M.L used to render the Directory and File Search screen.
		/// </summary>
		private const string m_PAGE = "/FileFolderSearch/DirectoryFolderSearch.aspx";

        /// <summary>
        /// Directory page containing Directory Tree .
        /// </summary>
        private const string m_DIRECTORIESTree = "/FileFolderSearch/DirectoryFolderTree.ascx";

        /// <summary>
        /// Directory container for Directory Tree.
        /// </summary>
        private const string m_DIRECTORIESContainer = "uccDirectories";


        /// <summary>
        /// Directory Tree control for Directory Tree.
        /// </summary>
        private const string m_TREEControl = "trDirectories";

        /// <summary>
        /// EditBox(TextBox) control containing the Directory path to search input.
        /// </summary>
        private const string m_EBDIRECTORYPath = "ebDirectoryPath";

        /// <summary>
        /// StateValue variable( key) in the session data associated with the  Directory Path(Before Postback Value)
        /// </summary>
        private const string m_SVDirectoryPath = "DirectoryPath";

        /// <summary>
        /// StateValue variable( key) in the session data associated with the Directory Path the applet was opened on; only it and the directories below it are listed.
        /// </summary>
        private const string m_SVBaseDirectoryPath = "BaseDirectoryPath";
        /// <summary>
        /// String table keys of the invalid-path and access-denied messages.
        /// </summary>
        private const string m_INVALIDDirectoryPath = "INVALIDDirectoryPath";
        private const string m_UNAUTHORIZEDAccessException = "UNAUTHORIZEDAccessException";

        /// <summary>
        /// String table key of the message shown when a directory holds no sub-directories.
        /// </summary>

        private const string m_NOFolders = "NOFolders";
        

        #endregion

        #region Method | Property Overrides

        protected override string PageUrl
        {
            get
            {
                return PagePath + m_PAGE;
            }
        }

        public override Result InitView(object p_sDirectoryPath)
        {
            Result l_rResult = Result.Success;
            if (p_sDirectoryPath != null)
            {
                if (Converter.CastToString(p_sDirectoryPath)== NullDefault.StringDefault)
                {
                    // A path equal to the default string is replaced by the root of the process's
                    // current directory, such as "C:\".
                    p_sDirectoryPath = Path.GetPathRoot(Environment.CurrentDirectory);
                }
                SaveStateValue(m_SVDirectoryPath, Converter.CastToString(p_sDirectoryPath));
            }
            else
            {
                SaveStateValue(m_SVDirectoryPath, NullDefault.StringDefault);
            }
            // The starting path becomes the base; LoadDirectoriesInTree refuses any path outside
            // it, so this must follow the save above.
            SaveStateValue(m_SVBaseDirectoryPath, GetStateValue(m_SVDirectoryPath));

            // Opens the search page as an 800 by 636 modal window named DirectorySearch.
            l_rResult = OpenModalWindow(PageUrl, 800, 636, "DirectorySearch");
            return l_rResult;
        }

		/// <summary>
		/// Called by the applet base when the page is being destroyed this method removes the state settings stored
		/// for this applet instance.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
            this.ClearStateValue(m_SVDirectoryPath);
            this.ClearStateValue(m_SVBaseDirectoryPath);
			base.CleanUpStateSettings();
		}

        /// <summary>
		/// Called by the applet base when the applet is being directed to set the view for the first time.
		/// </summary>
		/// <returns>Success if handled; Failure or Warnings otherwise.</returns>
		protected override Result InitialLoad()
		{
            Result l_rResult = Result.Success;
            // The base result replaces the initial Success, so a base failure stops the tree load
            // below.
            l_rResult = base.InitialLoad();
            EditBox l_ebDirectoryPathEditBox = this.FindControl(m_EBDIRECTORYPath) as EditBox;

            if (l_ebDirectoryPathEditBox  != null)
            {
                l_ebDirectoryPathEditBox.Text = Converter.CastToString(this.GetStateValue(m_SVDirectoryPath));
            }
            else
            {
                l_rResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control ebDirectoryPath NOT FOUND in InitialLoad()");
            }
            // The tree is loaded only when the base load succeeded and the path box was found.
            if (l_rResult.IsSuccess)
            {                
                l_rResult += LoadDirectories(true);
            }
		    return l_rResult;
		}
        #endregion
        #region UserInterface handlers
       

        /// <summary>
        /// Event Handler function called by the Applet base when the Search control raises the Click event.
        /// </summary>
        /// <returns>Success if the directories of the entered path could be loaded; Failure or Warnings otherwise.</returns>
        public Result OnClickSearch()
        {
            Result l_rResult = Result.Success;
            // A typed path replaces the saved one; when the box has no value the previous path is
            // listed again. A path outside the base is refused when it is listed.
            object l_oDirectoryPath = this.GetControlValueContaining(m_EBDIRECTORYPath);
            if (l_oDirectoryPath != null)
            {
                this.SaveStateValue(m_SVDirectoryPath, Converter.CastToString(l_oDirectoryPath));
            }
            l_rResult += LoadDirectories(true);
           
            return l_rResult;
        }

        /// <summary>
        /// Event Handler function called by the Applet base when the TreeNodeExpandRequestEvent is raised
        /// </summary>
        /// <returns>Success </returns>
        public Result OnExpandNode()
        {
            Result l_rResult = Result.Success;
            string l_ssNodeId = NullDefault.StringDefault ;
            l_rResult += this.GetNodeIDForSelectedNode(out l_ssNodeId);

            if (l_rResult.IsSuccess)
            {
                // Load the sub-directories of the expanded node
                l_rResult += LoadDirectoriesInTree(l_ssNodeId, false);
                // The path box follows the expanded node only when listing its sub-directories
                // succeeded; node ids are full directory paths, as made in LoadDirectoriesInTree.
                if (l_rResult.IsSuccess)
                {
                    l_rResult += SetControlValueContaining(m_EBDIRECTORYPath, l_ssNodeId);
                }
            }
            return l_rResult;
        }

        /// <summary>
        /// Event Handler function called by the Applet base when a tree node is clicked.
        /// </summary>
        /// <returns>Success </returns>
        public Result OnClickNode()
        {
            Result l_rResult = Result.Success;
            string l_ssNodeId = NullDefault.StringDefault;
            l_rResult += this.GetNodeIDForSelectedNode(out l_ssNodeId);

            if (l_rResult.IsSuccess)
            {              
                EditBox l_ebDirectoryPathEditBox = this.FindControl(GetDecoratedName(m_EBDIRECTORYPath)) as EditBox;

                if (l_ebDirectoryPathEditBox != null)
                {
                    // The node id is the clicked directory's full path; the same trimmed path is
                    // what the modal view returns to its opener.
                    l_ebDirectoryPathEditBox.Text = l_ssNodeId.Trim();
                }
                //close out the window.
                return CloseModalView(l_ssNodeId.Trim());
            }
            return l_rResult;
        }

        /// <summary>
        ///Event Handler function called by the Applet base when the Up control raises the Click event.
        /// </summary>
        /// <returns>Success; the tree is reloaded for the parent directory when it can be determined.</returns>
        public Result OnClickUp()
        {
            Result l_rResult = Result.Success;
            object l_oDirectoryPath = this.GetControlValueContaining(m_EBDIRECTORYPath);
            string l_sUPDirectoryPath = NullDefault.StringDefault;
            
            try
            {                
                if (l_oDirectoryPath != null)
                {
                    l_sUPDirectoryPath = Converter.CastToString(l_oDirectoryPath);
                    if (l_sUPDirectoryPath.Trim().Length > 0)
                    {
                        if (l_sUPDirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            // "C:\a\b\" loses its trailing separator to "C:\a\b", is cut at the
                            // last separator to "C:\a", and gets the separator back as "C:\a\".
                            l_sUPDirectoryPath = l_sUPDirectoryPath.Substring(0, l_sUPDirectoryPath.LastIndexOf(Path.DirectorySeparatorChar));
                        }
                         // At a root, "C:\" has become "C:" above, which holds no separator;
                         // LastIndexOf returns -1 and Substring throws, which the catch below
                         // turns into a failure.
                         l_sUPDirectoryPath = l_sUPDirectoryPath.Substring(0, l_sUPDirectoryPath.LastIndexOf(Path.DirectorySeparatorChar)).Trim();
                         l_sUPDirectoryPath = l_sUPDirectoryPath + Path.DirectorySeparatorChar;
                    }
                    // A blank box is saved as typed; LoadDirectories then lists nothing.
                    SaveStateValue(m_SVDirectoryPath, l_sUPDirectoryPath);
                }
            }
            catch (Exception exec)
            {
                l_rResult = new Result(this, AppletResultCodes.NOTAResultFailure,
                    ResultSeverity.Error, exec.Message);
            }
            if (l_rResult.IsSuccess)
            {
                l_rResult += LoadDirectories(true);
                
                // A parent above the base path is still saved and shown, but LoadDirectoriesInTree
                // refuses to list it.
                l_rResult += SetControlValueContaining(m_EBDIRECTORYPath, l_sUPDirectoryPath);
            }
            else
            {
                // Any failure in finding the parent, such as Up at a root, is dropped: the call
                // reports Success and the tree is left unchanged.
                l_rResult = Result.Success;
                
            }
           
            return l_rResult;
        }

        /// <summary>
        ///  function to return a single dimension array of a size that the caller wants.       
        ///  </summary>
        /// <returns> Array</returns>
        public static Array Redim(Array p_arrOriginalArray, Int32 p_iDesiredSize)
        {
            // Elements past the shorter length are dropped when shrinking and left at their type's
            // default when growing; a null array or a negative size throws to the caller.
            try
            {
                //First I get the original Array type
                Type l_tyArrayType = p_arrOriginalArray.GetType().GetElementType();
                //Then I'll create a new array with a new dimension
                Array l_arrAux = Array.CreateInstance(l_tyArrayType, p_iDesiredSize);
                //Then just copy from one array to the other
                Array.Copy(p_arrOriginalArray, 0, l_arrAux, 0, Math.Min(p_arrOriginalArray.Length, p_iDesiredSize));
                //returning the newly created array
                return l_arrAux;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Function to list all directories.
        /// </summary>
        /// <param name="p_IsRoot">Indicates whether to load the whole tree.</param>
        /// <returns>Returns success if able to load a directory tree else Failure</returns>
        private Result LoadDirectories(bool p_IsRoot)
        {
            Result l_rResult = Result.Success;
            

            string l_sDirectoryPath = Converter.CastToString(this.GetStateValue(m_SVDirectoryPath));

            // A blank path lists nothing and still returns Success.
            if ((l_sDirectoryPath != null) && (l_sDirectoryPath.Trim().Length > 0))
            {
                // The trailing separator keeps the path in directory form; "C:" alone would name
                // the drive's current directory rather than its root.
                if (!l_sDirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    l_sDirectoryPath = l_sDirectoryPath + Path.DirectorySeparatorChar;
                }
                // The tree page is swapped into the container before any nodes are added to it.
                l_rResult += SwapPageInContainer(m_DIRECTORIESTree);
                if (l_rResult.IsSuccess)
                {
                    l_rResult += LoadDirectoriesInTree(l_sDirectoryPath, p_IsRoot);
                }
            }
            return l_rResult;
        }

        /// <summary>
        /// Function to list the directories directly below the given directory in the tree.
        /// </summary>
        /// <param name="p_sNodeId">Node ID of the Tree.</param>
        /// <param name="p_IsRoot">Indicates whether to load the whole tree.</param>
        /// <returns>Returns success if able to load a directory tree else Failure</returns>
        private Result LoadDirectoriesInTree(string p_sNodeId, bool p_IsRoot)
        {
            Result l_rResult = Result.Success;
            string l_sNodeId;
            if (p_IsRoot)
            {
                // A root load attaches the nodes under the tree's "Root" node; an expand attaches
                // them under the expanded node, whose id is its full path.
                l_sNodeId = "Root";
            }
            else
            {
                l_sNodeId = p_sNodeId;
            }
            try
            {
                // Only the directory the applet was opened on, and those below it, are listed.
                if (!Welririx.Core.DataInput.DirectoryFileSearchApplet.IsInDirectory(p_sNodeId, Converter.CastToString(GetStateValue(m_SVBaseDirectoryPath))))
                {
                    // The refusal is thrown so it ends in the same handler as an access denial
                    // from the file system.
                    throw new UnauthorizedAccessException();
                }
                // Only one level is read per call; deeper levels are read when a node is expanded.
                string[] l_sDrirectoryNames = Directory.GetDirectories(p_sNodeId, "*", SearchOption.TopDirectoryOnly);
                int l_iDirSize = l_sDrirectoryNames.Length;
                if (l_iDirSize > 0)
                {
                    for (int l_ii = 0; l_ii < l_iDirSize; l_ii++)
                    {
                        DirectoryInfo l_directory = new DirectoryInfo(l_sDrirectoryNames[l_ii]);

                        if (l_directory != null)
                        {
                            TreeNodeWeb l_node = new TreeNodeWeb(l_directory.FullName, l_directory.Name);
                            if (l_node != null)
                            {
                                // Find Out if the Directory has the Sub-Directories inside it or not.
                                try
                                {
                                    // This probe only marks a directory with no sub-directories as
                                    // childless; if it fails, for instance on access denial, the
                                    // flag is left as it was and the node is still added.
                                    string[] l_dsubDirectory = Directory.GetDirectories(l_directory.FullName, "*", SearchOption.TopDirectoryOnly);

                                    if (l_dsubDirectory.Length == 0)
                                    {
                                        l_node.MightHaveChildren = false;
                                    }

                                }//try ending

                                catch { } //catch ending
                                // Add Tree Node to the Tree
                                l_rResult += this.Page.AddCommand(new CmdAddTreeNode(this.GetDecoratedName(m_TREEControl), l_sNodeId, l_node));
                            }
                        }

                    }
                    //for loop ending

                }
                else
                {
                    // An empty directory shows the NOFolders message rather than failing.
                    l_rResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString(m_NOFolders, this, p_sNodeId), CmdShowMessageBox.MessageBoxType.OK);
                }
            }
            catch (DirectoryNotFoundException)
            {
                // These three exception types derive from IOException, so they must stay ahead of
                // its handler.
                l_rResult += DisplayMessage(m_INVALIDDirectoryPath, m_EBDIRECTORYPath);
            }
            catch (DriveNotFoundException)
            {
                l_rResult += DisplayMessage(m_INVALIDDirectoryPath, m_EBDIRECTORYPath);
            }
            catch (FileNotFoundException)
            {
                l_rResult += DisplayMessage(m_INVALIDDirectoryPath, m_EBDIRECTORYPath);
            }
            catch (UnauthorizedAccessException l_UnauthorExec)
            {
                l_rResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString(m_UNAUTHORIZEDAccessException, this, p_sNodeId), CmdShowMessageBox.MessageBoxType.OK);
                // The result is replaced by an error so callers such as OnExpandNode skip their
                // follow-up steps.
                l_rResult = new Result(this, AppletResultCodes.NOTAResultFailure,
                    ResultSeverity.Error, l_UnauthorExec.Message);
            }
            catch (IOException)
            {
                l_rResult += this.OpenMessageBox("Directory not found", CmdShowMessageBox.MessageBoxType.OK);
            }
            catch (Exception l_ex)
            {
                // Anything else, such as an argument error from a malformed path, shows its own
                // message.
                l_rResult += this.OpenMessageBox(l_ex.Message, CmdShowMessageBox.MessageBoxType.OK);
            }
            return l_rResult;
        }

        /// <summary>
        /// Function to get the Node ID of the Selected Tree Node.
        /// </summary>
        /// <param name="p_sSelectedNodeID">Reference string Selected Node Path of the Tree.</param>
        /// <returns>Returns a success and sets the parameter to the Selected Node ID</returns>
        private Result GetNodeIDForSelectedNode(out string p_sSelectedNodeID)
        {
            Result l_rResult = Result.Success;
            p_sSelectedNodeID = NullDefault.StringDefault;
            string l_sNodeId = NullDefault.StringDefault;
            // A missing tree state yields null and an error; the node id then stays at the default
            // string.
            TreeSelectionState l_StateTreeSelectionState = (TreeSelectionState)this.GetControlValueContaining(m_TREEControl);
            if (l_StateTreeSelectionState != null)
                l_sNodeId = l_StateTreeSelectionState.ActionNodeId;
            else
                l_rResult += new Result(this, AppletResultCodes.NOTreeState,
                    ResultSeverity.Error, "Tree State couldnot be get in GetNodeIDForSelectedNode().");
            p_sSelectedNodeID = l_sNodeId;
            return l_rResult; 
        }

        /// <summary>
        /// Function to Swap the Control Page to the Specified Page Name.
        /// </summary> 
        /// <param name="p_sPageName">Name of the page to swap</param>
        /// <returns>Returns a success else Failure.</returns>
        private Result SwapPageInContainer(string p_sPageName)
        {
            Result l_rResult = Result.Success;
            l_rResult += this.SwapView(m_DIRECTORIESContainer, this.PagePath + @"/" + p_sPageName);          
            return l_rResult;
        }

        /// <summary>
        /// Function Display the Message specified.
        /// </summary>
        /// <param name="p_sMsgID">Message ID to be loaded from the Resource String Table</param>
        /// <param name="p_sControlId">ID of the control</param>
        /// <returns>Returns a success if the message could be loaded and shown.</returns>
        private Result DisplayMessage(string p_sMsgID, string p_sControlId)
        {

            Result l_rResult = Result.Success;

            // The id is only a starting value; the lookup below writes the message, and nothing is
            // shown when it fails.
            string l_sMessage = p_sMsgID;

            l_rResult += ServerApplication.Strings.LoadLocalString(out l_sMessage, this, p_sMsgID);

            object l_oObject = FindControl(p_sControlId);

            // When the control is found a message box is shown; otherwise a validation message
            // goes to the decorated control id.
            if (l_oObject != null)
            {
                if (l_rResult.IsSuccess)
                {
                    l_rResult += this.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.OK);
                }
            }
            else
            {
                if (l_rResult.IsSuccess)
                {
                    l_rResult += this.Page.AddCommand(new CmdSetValidationMsg(this.GetDecoratedName(p_sControlId), l_sMessage));

                }

            }

            return l_rResult;

        }
        #endregion	

	}
}
