// Stand-in for the Welririx platform (not the real platform): the commands an applet
// sends its page (Page.AddCommand). Each changes the control models of the current view.
using System;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public abstract class Command
    {
        internal abstract Result Apply(AppletView view);

        internal static TreeModel TreeOf(AppletView view, string treeId)
        {
            ControlModel model = view == null ? null : view.Find(treeId);
            if (model == null || !typeof(Tree).IsAssignableFrom(model.ControlType)) return null;
            return model.Ensure<TreeModel>("Tree");
        }

        internal static Result Missing(string id)
        {
            Console.Error.WriteLine("[Command] no control " + id);
            return Result.Success;
        }
    }

    public class CmdAddTreeNode : Command
    {
        private readonly string m_tree, m_parent;
        private readonly TreeNodeWeb m_node;
        private readonly bool m_expandParent;

        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node)
            : this(treeId, parentNodeId, node, false)
        {
        }

        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node, bool expandParent)
        {
            m_tree = treeId;
            m_parent = parentNodeId;
            m_node = node;
            m_expandParent = expandParent;
        }

        internal override Result Apply(AppletView view)
        {
            TreeModel tree = TreeOf(view, m_tree);
            if (tree == null) return Missing(m_tree);
            tree.Add(m_parent, m_node, m_expandParent);
            return Result.Success;
        }
    }

    /// <summary>Removes the children of a node (of the whole tree for "Root").</summary>
    public class CmdResetNode : Command
    {
        private readonly string m_tree, m_node;

        public CmdResetNode(string treeId, string nodeId)
        {
            m_tree = treeId;
            m_node = nodeId;
        }

        internal override Result Apply(AppletView view)
        {
            TreeModel tree = TreeOf(view, m_tree);
            if (tree == null) return Missing(m_tree);
            tree.Reset(m_node);
            return Result.Success;
        }
    }

    /// <summary>Removes a node and its siblings (the children of its parent).</summary>
    public class CmdResetNodeAndSiblings : Command
    {
        private readonly string m_tree, m_node;

        public CmdResetNodeAndSiblings(string treeId, string nodeId)
        {
            m_tree = treeId;
            m_node = nodeId;
        }

        internal override Result Apply(AppletView view)
        {
            TreeModel tree = TreeOf(view, m_tree);
            if (tree == null) return Missing(m_tree);
            string parent = tree.ParentOf(m_node);
            if (parent != null) tree.Reset(parent);
            return Result.Success;
        }
    }

    public class CmdTreeExpandNode : Command
    {
        private readonly string m_tree, m_node;

        public CmdTreeExpandNode(string treeId, string nodeId)
        {
            m_tree = treeId;
            m_node = nodeId;
        }

        internal override Result Apply(AppletView view)
        {
            TreeModel tree = TreeOf(view, m_tree);
            if (tree == null) return Missing(m_tree);
            tree.Expand(m_node);
            return Result.Success;
        }
    }

    public class CmdTreeReplaceNode : Command
    {
        private readonly string m_tree, m_nodeId;
        private readonly TreeNodeWeb m_node;

        public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node)
        {
            m_tree = treeId;
            m_nodeId = nodeId;
            m_node = node;
        }

        internal override Result Apply(AppletView view)
        {
            TreeModel tree = TreeOf(view, m_tree);
            if (tree == null) return Missing(m_tree);
            tree.Replace(m_nodeId, m_node);
            return Result.Success;
        }
    }

    /// <summary>Disables or enables a button (of any navigation bar) by id.</summary>
    public class CmdSetInternalButtonDisabled : Command
    {
        private readonly string m_button;
        private readonly bool m_disabled;

        public CmdSetInternalButtonDisabled(string buttonId, bool disabled)
        {
            m_button = buttonId;
            m_disabled = disabled;
        }

        internal override Result Apply(AppletView view)
        {
            ControlModel model = view == null ? null : view.Find(m_button);
            if (model == null) return Missing(m_button);
            model.Enabled = !m_disabled;
            return Result.Success;
        }
    }

    /// <summary>Shows a validation message beside a control.</summary>
    public class CmdSetValidationMsg : Command
    {
        private readonly string m_control, m_message;

        public CmdSetValidationMsg(string controlId, string message)
        {
            m_control = controlId;
            m_message = message;
        }

        internal override Result Apply(AppletView view)
        {
            ControlModel model = view == null ? null : view.Find(m_control);
            if (model == null) return Missing(m_control);
            model.ValidationMessage = m_message;
            return Result.Success;
        }
    }

    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType
        {
            OK,
            Message,
            Warning,
            Error,
            YesNo
        }

        public enum MessageBoxButton
        {
            Btn2,
            Yes
        }

        private readonly string m_text;
        private readonly MessageBoxType m_type;

        public CmdShowMessageBox(string text, MessageBoxType type)
        {
            m_text = text;
            m_type = type;
        }

        internal override Result Apply(AppletView view)
        {
            if (view == null) return Missing("message box");
            view.MessageBox = new MessageBoxModel { Text = m_text, Type = m_type };
            return Result.Success;
        }
    }
}
