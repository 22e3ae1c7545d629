// Stand-in for the Welririx platform (not the real platform): the state of one page of an
// applet, kept in the session. Every control of the page has a ControlModel here, keyed
// by its decorated name (the ids of the containers it sits in, then its own id, joined
// by '_'). The controls on the page read and write their model, so an applet can change
// a page that is not the one being requested (a popup's callback into its opener).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public class ControlModel
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public ControlModel()
        {
            Visible = true;
            Enabled = true;
        }

        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public Type ControlType { get; internal set; }
        public AppletView View { get; internal set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool Required { get; set; }
        public string ValidationMessage { get; set; }
        public object Value { get; set; }

        /// <summary>"CompListId.Property[.Property]" of the component property the control shows.</summary>
        public string Bind { get; set; }

        /// <summary>Named applet methods the control calls, by action ("click", "expand", ...).</summary>
        public readonly Dictionary<string, string> Events = new Dictionary<string, string>();

        /// <summary>Attributes set by SetControlAttribute on controls that are not Welririx controls.</summary>
        public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();

        public T Get<T>(string key, T fallback)
        {
            object value;
            return m_values.TryGetValue(key, out value) && value is T ? (T)value : fallback;
        }

        public void Set(string key, object value)
        {
            m_values[key] = value;
        }

        public T Ensure<T>(string key) where T : new()
        {
            object value;
            if (!m_values.TryGetValue(key, out value) || !(value is T))
            {
                value = new T();
                m_values[key] = value;
            }
            return (T)value;
        }
    }

    public class MessageBoxModel
    {
        public string Title;
        public string Text;
        public CmdShowMessageBox.MessageBoxType Type;
        public EventDelegate Callback;
    }

    public class AppletView
    {
        private readonly List<ControlModel> m_models = new List<ControlModel>();
        internal readonly Dictionary<string, Control> Live = new Dictionary<string, Control>();
        internal Welririx.UI.Web.Controls.Page LivePage;

        internal AppletView(ChildVisualApplet applet, string url)
        {
            Applet = applet;
            Url = url;
        }

        public ChildVisualApplet Applet { get; private set; }
        public string Url { get; private set; }
        public bool Loaded { get; internal set; }
        public string Title { get; internal set; }
        public MessageBoxModel MessageBox { get; internal set; }

        public IEnumerable<ControlModel> Models { get { return m_models; } }

        internal bool IsLive
        {
            get { return LivePage != null && System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Handler == LivePage; }
        }

        /// <summary>The model with that decorated name, else the first with that id.</summary>
        public ControlModel Find(string idOrName)
        {
            if (string.IsNullOrEmpty(idOrName)) return null;
            return m_models.FirstOrDefault(m => m.Name == idOrName) ?? m_models.FirstOrDefault(m => m.Id == idOrName);
        }

        public ControlModel FindContaining(string part)
        {
            if (string.IsNullOrEmpty(part)) return null;
            return Find(part) ?? m_models.FirstOrDefault(m => m.Name.Contains(part));
        }

        internal ControlModel Register(ControlModel local, string name, string id, Type type)
        {
            ControlModel model = m_models.FirstOrDefault(m => m.Name == name);
            if (model == null)
            {
                model = local ?? new ControlModel();
                m_models.Add(model);
            }
            model.Name = name;
            model.Id = id;
            model.ControlType = type;
            model.View = this;
            return model;
        }

        /// <summary>Forgets the controls of the view a container held.</summary>
        internal void RemoveUnder(string containerName)
        {
            string prefix = containerName + "_";
            m_models.RemoveAll(m => m.Name.StartsWith(prefix, StringComparison.Ordinal));
            foreach (string key in Live.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                Live.Remove(key);
        }

        /// <summary>The control of a model: the one on the page being served, else one made on the model.</summary>
        internal Control ControlOf(ControlModel model)
        {
            if (model == null) return null;
            Control live;
            if (IsLive && Live.TryGetValue(model.Name, out live)) return live;
            if (!typeof(IModelControl).IsAssignableFrom(model.ControlType)) return null;
            var detached = (IModelControl)Activator.CreateInstance(model.ControlType);
            detached.Model = model;
            return (Control)detached;
        }
    }
}
