// Stand-in for the Welririx platform (not the real platform): the simple web controls,
// each an ASP.NET WebControl whose state lives in its ControlModel.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A panel (fieldset when it has a Title) that holds other controls.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class ModelPanel : Panel, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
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

        public string Title
        {
            get { return m_model.Get("Title", ""); }
            set { m_model.Set("Title", value); }
        }

        public string IconUrl
        {
            get { return m_model.Get("IconUrl", ""); }
            set { m_model.Set("IconUrl", value); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        public override string GroupingText
        {
            get { return Title; }
            set { Title = value; }
        }

        public virtual void TakePosted(NameValueCollection form) { }
        public virtual object GetValue() { return m_model.Value; }
        public virtual void SetValue(object value) { m_model.Value = value; }

        public virtual bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            return ControlBinding.NamedEvent(m_model, action, out method, out args);
        }

        public virtual void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }

    public class GroupArea : ModelPanel { }

    public class GroupBox : ModelPanel { }

    public class Splitter : ModelPanel { }

    public class NavigationBar : ModelPanel
    {
        public NavigationBar()
        {
            CssClass = "navigationbar";
        }
    }

    /// <summary>Holds one user control (.ascx), loaded from the url in its model; SwapView changes it.</summary>
    public class UserControlContainer : ModelPanel
    {
        public string Url
        {
            get { return Converter.CastToString(Model.Value); }
        }

        /// <summary>Loads the user control of the model's url (replacing what was there).</summary>
        internal void LoadView()
        {
            Controls.Clear();
            if (Url.Length == 0 || Page == null) return;
            Control view = Page.LoadControl(Url);
            view.ID = ID + "_v";
            Controls.Add(view);
            var page = Page as Page;
            if (page != null && page.View != null)
            {
                page.LoadContainers(view);
                ControlBinding.RegisterPlain(view, page.View);
            }
        }
    }

    /// <summary>Text made of labels: Template ("{0}{1}…") filled with the Labels' texts, else its own child controls.</summary>
    public class TextTemplate : ModelPanel
    {
        private readonly LabelList m_labels;

        public TextTemplate()
        {
            m_labels = new LabelList(this);
        }

        public string Template
        {
            get { return Model.Get("Template", ""); }
            set { Model.Set("Template", value); }
        }

        public LabelList Labels
        {
            get { return m_labels; }
        }

        internal List<string> LabelTexts
        {
            get { return Model.Ensure<List<string>>("Labels"); }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Template.Length == 0)
            {
                base.RenderContents(writer);
                return;
            }
            object[] texts = LabelTexts.Select(t => (object)("<div>" + t + "</div>")).ToArray();
            try { writer.Write(string.Format(Template, texts)); }
            catch (FormatException) { writer.Write(string.Concat(texts)); }
        }

        /// <summary>The labels of a template; adding one keeps its text in the model.</summary>
        public class LabelList
        {
            private readonly TextTemplate m_owner;

            internal LabelList(TextTemplate owner)
            {
                m_owner = owner;
            }

            public void Add(Label label)
            {
                m_owner.LabelTexts.Add(label.Text);
            }
        }
    }

    /// <summary>A text box; with Bind it shows and takes a component property.</summary>
    public class EditBox : TextBox, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
        }

        public override string Text
        {
            get { return Converter.CastToString(m_model.Value); }
            set
            {
                m_model.Value = value;
                ControlBinding.Write(m_model, value);
            }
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

        public bool Required
        {
            get { return m_model.Required; }
            set { m_model.Required = value; }
        }

        public string Bind
        {
            get { return m_model.Bind; }
            set { m_model.Bind = value; }
        }

        /// <summary>Applet method called when the text is changed in the browser.</summary>
        public string ChangeEvent
        {
            get { return ControlBinding.EventOf(m_model, "change"); }
            set { ControlBinding.SetEvent(m_model, "change", value); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (ChangeEvent != null) Attributes["onchange"] = ControlBinding.PostBack(this, m_model, "change", null);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ControlBinding.RenderValidation(writer, m_model);
        }

        public void TakePosted(NameValueCollection form)
        {
            string posted = form[UniqueID];
            if (posted != null && m_model.Enabled) Text = posted;
        }

        public object GetValue() { return Text; }
        public void SetValue(object value) { Text = Converter.CastToString(value); }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            return ControlBinding.NamedEvent(m_model, action, out method, out args);
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }

    /// <summary>A multi-line comments box.</summary>
    public class HTMLComments : EditBox
    {
        public HTMLComments()
        {
            TextMode = TextBoxMode.MultiLine;
            Rows = 4;
            Columns = 60;
        }

        /// <summary>Renders without indenting, so no tabs get into the text.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            int indent = writer.Indent;
            writer.Indent = 0;
            base.Render(writer);
            writer.Indent = indent;
        }
    }

    /// <summary>An item of a DropDownBox.</summary>
    public class DropDownItem : Control
    {
        public DropDownItem() { }

        public DropDownItem(string text, string value, string imageUrl)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        private string m_value;

        public string Value
        {
            get { return m_value ?? Text; }
            set { m_value = value; }
        }
    }

    /// <summary>A drop-down list; its items come from DropDownItem children, EnumType, or code. The first is selected by default.</summary>
    [ParseChildren(false)]
    public class DropDownBox : DropDownList, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
        }

        public new List<DropDownItem> Items
        {
            get { return m_model.Ensure<List<DropDownItem>>("Items"); }
        }

        /// <summary>Adds an item for each name of the enum (full type name).</summary>
        public string EnumType
        {
            get { return m_model.Get("EnumType", ""); }
            set
            {
                m_model.Set("EnumType", value);
                Type type = ServerApplication.FindType(value);
                if (type != null && type.IsEnum)
                    foreach (string name in Enum.GetNames(type)) Items.Add(new DropDownItem(name, name, ""));
            }
        }

        private int m_parsedItems;

        /// <summary>Items written in the markup come first, before those of EnumType.</summary>
        protected override void AddParsedSubObject(object obj)
        {
            var item = obj as DropDownItem;
            // Only DropDownItem children are kept: any other parsed child, an asp:ListItem
            // included, is dropped, whereas ASP.NET's DropDownList collects ListItem children into
            // its Items.
            if (item != null) Items.Insert(m_parsedItems++, item);
        }

        private string Selected
        {
            get
            {
                string value = Converter.CastToString(m_model.Value);
                if (Items.Any(i => i.Value == value)) return value;
                return Items.Count > 0 ? Items[0].Value : "";
            }
        }

        /// <summary>Selects the item with that text.</summary>
        public string SelectedText
        {
            get
            {
                DropDownItem item = Items.FirstOrDefault(i => i.Value == Selected);
                return item == null ? "" : item.Text;
            }
            set
            {
                DropDownItem item = Items.FirstOrDefault(i => i.Text == value);
                Select(item == null ? value : item.Value);
            }
        }

        private void Select(string value)
        {
            m_model.Value = value;
            ControlBinding.Write(m_model, value);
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

        public bool Required
        {
            get { return m_model.Required; }
            set { m_model.Required = value; }
        }

        public string Bind
        {
            get { return m_model.Bind; }
            set { m_model.Bind = value; }
        }

        public string ChangeEvent
        {
            get { return ControlBinding.EventOf(m_model, "change"); }
            set { ControlBinding.SetEvent(m_model, "change", value); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            base.Items.Clear();
            string selected = Selected;
            foreach (DropDownItem item in Items)
            {
                // An item whose value is already listed is skipped, so only the first of several
                // items with the same value is rendered; ASP.NET's DropDownList itself would
                // render each of them.
                if (base.Items.FindByValue(item.Value) != null) continue;
                base.Items.Add(new ListItem(item.Text, item.Value) { Selected = item.Value == selected });
            }
            if (ChangeEvent != null) Attributes["onchange"] = ControlBinding.PostBack(this, m_model, "change", null);
            if (!Enabled) Attributes["disabled"] = "disabled";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ControlBinding.RenderValidation(writer, m_model);
        }

        public void TakePosted(NameValueCollection form)
        {
            string posted = form[UniqueID];
            if (posted != null && m_model.Enabled) Select(posted);
        }

        public object GetValue() { return Selected; }

        public void SetValue(object value)
        {
            string text = Converter.CastToString(value);
            DropDownItem item = Items.FirstOrDefault(i => i.Value == text) ?? Items.FirstOrDefault(i => i.Text == text);
            Select(item == null ? (Items.Count > 0 ? Items[0].Value : "") : item.Value);
        }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            return ControlBinding.NamedEvent(m_model, action, out method, out args);
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }

    public class CheckBox : System.Web.UI.WebControls.CheckBox, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
        }

        public override bool Checked
        {
            get { return m_model.Value is bool && (bool)m_model.Value; }
            set
            {
                m_model.Value = value;
                ControlBinding.Write(m_model, value);
            }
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

        public string Bind
        {
            get { return m_model.Bind; }
            set { m_model.Bind = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        public void TakePosted(NameValueCollection form)
        {
            if (m_model.Enabled && Visible) Checked = form[UniqueID] != null;
        }

        public object GetValue() { return Checked; }
        public void SetValue(object value) { Checked = Converter.StringToBoolean(Converter.CastToString(value)); }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            return ControlBinding.NamedEvent(m_model, action, out method, out args);
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }

    /// <summary>A label; with ClickEvent it is a link that calls the applet method.</summary>
    public class Label : System.Web.UI.WebControls.Label, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
        }

        public override string Text
        {
            get { return Converter.CastToString(m_model.Value); }
            set { m_model.Value = value; }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set { m_model.Visible = value; base.Visible = value; }
        }

        public string Bind
        {
            get { return m_model.Bind; }
            set { m_model.Bind = value; }
        }

        public string ClickEvent
        {
            get { return ControlBinding.EventOf(m_model, "click"); }
            set { ControlBinding.SetEvent(m_model, "click", value); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (ClickEvent == null || !m_model.Enabled)
            {
                base.Render(writer);
                return;
            }
            writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(ControlBinding.PostBackLink(this, m_model, "click", null)) + "\">");
            base.Render(writer);
            writer.Write("</a>");
        }

        public void TakePosted(NameValueCollection form) { }
        public object GetValue() { return Text; }
        public void SetValue(object value) { Text = Converter.CastToString(value); }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            return ControlBinding.NamedEvent(m_model, action, out method, out args);
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }

    /// <summary>A button that calls the applet method named by ClickEvent.</summary>
    public class NavigationButton : Button, IModelControl
    {
        private ControlModel m_model = new ControlModel();

        public ControlModel Model
        {
            get { return m_model; }
            set { m_model = value; Sync(); }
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

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            UseSubmitBehavior = false;
            // The trailing "return false" stops the postback script that ASP.NET's Button appends
            // after OnClientClick. The button therefore posts back only through ControlBinding and
            // never raises its own Click event, as a plain ASP.NET Button would.
            OnClientClick = ControlBinding.PostBack(this, m_model, "click", null) + "; return false;";
        }

        public void TakePosted(NameValueCollection form) { }
        public object GetValue() { return Text; }
        public void SetValue(object value) { Text = Converter.CastToString(value); }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            return ControlBinding.NamedEvent(m_model, action, out method, out args);
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }
}
