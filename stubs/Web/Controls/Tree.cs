// Stand-in for the Welririx platform (not the real platform): the tree. Its nodes live in
// a TreeModel that tree commands change; it renders as nested lists of links: [+]/[-] to
// expand (which asks the applet for the children of a node that has none yet), the text
// to click, the node's context menu as links, and check boxes where a node has one.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
    public enum TreeCheckedState
    {
        Unchecked
    }

    public class MenuCommand
    {
        public MenuCommand(string text, string eventName)
        {
            Text = text;
            EventName = eventName;
        }

        public string Text { get; private set; }
        public string EventName { get; private set; }
    }

    public class TreeNodeWeb
    {
        private readonly List<MenuCommand> m_menu = new List<MenuCommand>();

        public TreeNodeWeb(string nodeId, string displayText)
        {
            NodeId = nodeId;
            DisplayText = displayText;
            MightHaveChildren = true;
        }

        public string NodeId { get; private set; }
        public string DisplayText { get; set; }
        public string IconUrl { get; set; }
        public string ToolTip { get; set; }
        public bool HasCheckBox { get; set; }
        public TreeCheckedState CheckedState { get; set; }
        public bool MightHaveChildren { get; set; }
        public bool IsInitiallyExpanded { get; set; }

        public List<MenuCommand> ContextMenu
        {
            get { return m_menu; }
        }
    }

    /// <summary>What the user did on a tree: the node acted on and the checked nodes.</summary>
    public class TreeSelectionState
    {
        public TreeSelectionState()
        {
            CheckedNodeIds = new StringCollection();
        }

        public string ActionNodeId { get; set; }
        public string SelectedNodeId { get; set; }
        public StringCollection CheckedNodeIds { get; private set; }
    }

    public class TreeModel
    {
        public const string Root = "Root";
        private readonly Dictionary<string, TreeNodeWeb> m_nodes = new Dictionary<string, TreeNodeWeb>();
        private readonly Dictionary<string, string> m_parents = new Dictionary<string, string>();
        private readonly Dictionary<string, List<string>> m_children = new Dictionary<string, List<string>>();
        private readonly HashSet<string> m_expanded = new HashSet<string>();
        private readonly HashSet<string> m_collapsed = new HashSet<string>();
        private readonly TreeSelectionState m_selection = new TreeSelectionState();

        public TreeSelectionState Selection
        {
            get { return m_selection; }
        }

        public TreeNodeWeb Node(string id)
        {
            TreeNodeWeb node;
            return id != null && m_nodes.TryGetValue(id, out node) ? node : null;
        }

        public IList<string> ChildrenOf(string id)
        {
            List<string> children;
            return m_children.TryGetValue(id ?? Root, out children) ? (IList<string>)children : new string[0];
        }

        public bool IsExpanded(string id)
        {
            if (m_collapsed.Contains(id)) return false;
            TreeNodeWeb node = Node(id);
            return m_expanded.Contains(id) || (node != null && node.IsInitiallyExpanded);
        }

        public void Expand(string id)
        {
            m_collapsed.Remove(id);
            m_expanded.Add(id);
        }

        public void Collapse(string id)
        {
            m_expanded.Remove(id);
            m_collapsed.Add(id);
        }

        public void Add(string parentId, TreeNodeWeb node, bool expandParent)
        {
            parentId = parentId ?? Root;
            string current;
            if (m_parents.TryGetValue(node.NodeId, out current) && current == parentId)
                m_nodes[node.NodeId] = node;
            else
            {
                if (m_nodes.ContainsKey(node.NodeId)) Remove(node.NodeId);
                m_nodes[node.NodeId] = node;
                m_parents[node.NodeId] = parentId;
                List<string> children;
                if (!m_children.TryGetValue(parentId, out children)) m_children[parentId] = children = new List<string>();
                children.Add(node.NodeId);
            }
            if (expandParent) Expand(parentId);
        }

        /// <summary>Removes the children of the node (all nodes for the root).</summary>
        public void Reset(string id)
        {
            foreach (string child in ChildrenOf(id).ToList()) Remove(child);
        }

        public void Remove(string id)
        {
            Reset(id);
            string parent;
            if (m_parents.TryGetValue(id, out parent))
            {
                m_children[parent].Remove(id);
                m_parents.Remove(id);
            }
            m_nodes.Remove(id);
            m_expanded.Remove(id);
            m_collapsed.Remove(id);
            m_children.Remove(id);
            m_selection.CheckedNodeIds.Remove(id);
        }

        public string ParentOf(string id)
        {
            string parent;
            return m_parents.TryGetValue(id, out parent) ? parent : null;
        }

        public void Replace(string id, TreeNodeWeb node)
        {
            string parent = ParentOf(id);
            if (parent == null) return;
            Reset(id);
            List<string> siblings = m_children[parent];
            int index = siblings.IndexOf(id);
            m_nodes.Remove(id);
            m_parents.Remove(id);
            siblings[index] = node.NodeId;
            m_nodes[node.NodeId] = node;
            m_parents[node.NodeId] = parent;
        }

        /// <summary>The nodes shown: those whose ancestors are all expanded.</summary>
        public IEnumerable<string> VisibleNodes(string parent = Root)
        {
            foreach (string id in ChildrenOf(parent))
            {
                yield return id;
                if (IsExpanded(id))
                    foreach (string below in VisibleNodes(id)) yield return below;
            }
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class Tree : WebControl, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public Tree() : base(HtmlTextWriterTag.Div)
        {
            CssClass = "tree";
        }

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
        }

        public TreeModel Nodes
        {
            get { return m_model.Ensure<TreeModel>("Tree"); }
        }

        /// <summary>The decorated name, which tree commands take as the tree's id.</summary>
        public override string ClientID
        {
            get { return m_model.Name ?? base.ClientID; }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set { m_model.Visible = value; base.Visible = value; }
        }

        public override bool Enabled
        {
            get { return m_model.Enabled; }
            set { m_model.Enabled = value; base.Enabled = value; }
        }

        public string ClickEvent
        {
            get { return ControlBinding.EventOf(m_model, "click"); }
            set { ControlBinding.SetEvent(m_model, "click", value); }
        }

        public string ExpandEvent
        {
            get { return ControlBinding.EventOf(m_model, "expand"); }
            set { ControlBinding.SetEvent(m_model, "expand", value); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        private string CheckName
        {
            get { return UniqueID + "$chk"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Controls.Clear();
            Controls.Add(List(TreeModel.Root));
        }

        private HtmlGenericControl List(string parent)
        {
            TreeModel tree = Nodes;
            var list = new HtmlGenericControl("ul");
            foreach (string id in tree.ChildrenOf(parent))
            {
                TreeNodeWeb node = tree.Node(id);
                var item = new HtmlGenericControl("li");
                bool hasChildren = tree.ChildrenOf(id).Count > 0;
                bool expanded = tree.IsExpanded(id);
                if (hasChildren && expanded) item.Controls.Add(Link("[-]", "collapse", id, null, "toggle"));
                else if (hasChildren || node.MightHaveChildren) item.Controls.Add(Link("[+]", "expand", id, null, "toggle"));
                else item.Controls.Add(new LiteralControl("<span class=\"toggle\">&nbsp;&nbsp;&nbsp;</span>"));
                if (node.HasCheckBox)
                    item.Controls.Add(new LiteralControl("<input type=\"checkbox\" name=\"" + CheckName + "\" value=\""
                        + HttpUtility.HtmlAttributeEncode(id) + "\""
                        + (tree.Selection.CheckedNodeIds.Contains(id) ? " checked=\"checked\"" : "") + " />"));
                HyperLink text = Link(node.DisplayText, "click", id, node.ToolTip,
                    id == tree.Selection.SelectedNodeId ? "node selected" : "node");
                item.Controls.Add(text);
                for (int i = 0; i < node.ContextMenu.Count; i++)
                {
                    item.Controls.Add(new LiteralControl(" "));
                    item.Controls.Add(Link("[" + node.ContextMenu[i].Text + "]", "menu", i + "~" + id, null, "menu"));
                }
                if (hasChildren && expanded) item.Controls.Add(List(id));
                list.Controls.Add(item);
            }
            return list;
        }

        private HyperLink Link(string text, string action, string argument, string toolTip, string css)
        {
            var link = new HyperLink { Text = HttpUtility.HtmlEncode(text), CssClass = css };
            if (Enabled) link.NavigateUrl = ControlBinding.PostBackLink(this, m_model, action, argument);
            if (!string.IsNullOrEmpty(toolTip)) link.ToolTip = toolTip;
            return link;
        }

        public void TakePosted(NameValueCollection form)
        {
            if (!Visible) return;
            TreeModel tree = Nodes;
            var posted = new HashSet<string>(form.GetValues(CheckName) ?? new string[0]);
            foreach (string id in tree.VisibleNodes().ToList())
            {
                TreeNodeWeb node = tree.Node(id);
                if (node == null || !node.HasCheckBox) continue;
                tree.Selection.CheckedNodeIds.Remove(id);
                if (posted.Contains(id)) tree.Selection.CheckedNodeIds.Add(id);
            }
        }

        public object GetValue()
        {
            return Nodes.Selection;
        }

        public void SetValue(object value) { }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            method = null;
            args = new object[0];
            TreeModel tree = Nodes;
            string id = argument ?? "";
            int menu = -1;
            if (action == "menu")
            {
                string[] parts = id.Split(new[] { '~' }, 2);
                menu = Welririx.Core.Converter.CastToInt(parts[0]);
                id = parts.Length > 1 ? parts[1] : "";
            }
            TreeNodeWeb node = tree.Node(id);
            if (node == null) return false;
            switch (action)
            {
                case "collapse":
                    tree.Collapse(id);
                    return false;
                case "expand":
                    tree.Expand(id);
                    if (tree.ChildrenOf(id).Count > 0) return false;
                    tree.Selection.ActionNodeId = id;
                    method = ExpandEvent;
                    break;
                case "click":
                    tree.Selection.ActionNodeId = id;
                    tree.Selection.SelectedNodeId = id;
                    method = ClickEvent;
                    break;
                case "menu":
                    if (menu < 0 || menu >= node.ContextMenu.Count) return false;
                    tree.Selection.ActionNodeId = id;
                    tree.Selection.SelectedNodeId = id;
                    method = node.ContextMenu[menu].EventName;
                    break;
            }
            return method != null;
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }
}
