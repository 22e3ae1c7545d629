// Stand-in for the Welririx platform (not the real platform): the page base. A page
// belongs to the applet named by ?aid= and shows one of its views: it loads the user
// controls of its containers, runs InitialLoad the first time, takes posted values into
// the models, runs the event a postback names, and sends the browser on when the applet
// opened or closed a page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        private MessageBoxModel m_answered;
        private bool m_leaving;
        private bool m_locked;

        internal ChildVisualApplet Applet { get; private set; }
        internal AppletView View { get; private set; }
        internal EventSink Sink { get; private set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            System.Threading.Monitor.Enter(Welririx.Core.Business.DataStore.SyncRoot, ref m_locked);
            Applet = AppletHost.Get(Converter.CastToInt(Request.QueryString["aid"]));
            View = Applet == null ? null : Applet.ViewFor(Request.FilePath);
            if (View == null)
            {
                Leave(ResolveUrl("~/Default.aspx"));
                return;
            }
            View.LivePage = this;
            View.Live.Clear();
            Applet.CurrentView = View;
            LoadContainers(this);
        }

        /// <summary>Loads the user controls that the containers under root hold.</summary>
        internal void LoadContainers(Control root)
        {
            foreach (Control child in root.Controls.Cast<Control>().ToList())
            {
                var container = child as UserControlContainer;
                if (container != null)
                {
                    ControlBinding.Attach(container);
                    container.LoadView();
                }
                else LoadContainers(child);
            }
        }

        private static HtmlForm FormOf(Control root)
        {
            foreach (Control child in root.Controls)
            {
                var form = child as HtmlForm ?? FormOf(child);
                if (form != null) return form;
            }
            return null;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            HtmlForm form = FormOf(this);
            if (View == null || form == null) return;
            Sink = new EventSink { ID = "ev" };
            form.Controls.Add(Sink);
        }

        protected override void OnInitComplete(EventArgs e)
        {
            base.OnInitComplete(e);
            if (View != null) ControlBinding.RegisterPlain(this, View);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (View == null) return;
            if (!View.Loaded)
            {
                View.Loaded = true;
                Applet.Run(Applet.CallInitialLoad);
            }
            else if (IsPostBack)
            {
                m_answered = View.MessageBox;
                View.MessageBox = null;
                foreach (ControlModel model in View.Models) model.ValidationMessage = null;
                foreach (IModelControl control in View.Live.Values.OfType<IModelControl>().ToList())
                    control.TakePosted(Request.Form);
            }
        }

        /// <summary>Handles "decoratedName~action[~argument]": updates the control's model and calls the applet method it names.</summary>
        internal void HandleEvent(string argument)
        {
            if (View == null || argument == null) return;
            string[] parts = argument.Split(new[] { '~' }, 3);
            string action = parts.Length > 1 ? parts[1] : "";
            string rest = parts.Length > 2 ? parts[2] : null;
            if (parts[0] == "__msg")
            {
                if (m_answered != null && m_answered.Callback != null && (action == "Yes" || action == "No"))
                    Applet.Run(() => m_answered.Callback(action));
                return;
            }
            ControlModel model = View.Find(parts[0]);
            var control = View.ControlOf(model) as IModelControl;
            string method;
            object[] args;
            if (control == null || !control.HandleEvent(action, rest, out method, out args)) return;
            Applet.VContextSource = model.Name;
            Applet.InvokeEvent(method, args);
        }

        private void Leave(string url)
        {
            m_leaving = true;
            Response.Redirect(url, false);
            Context.ApplicationInstance.CompleteRequest();
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (View != null && !m_leaving && AppletHost.PendingUrl != null) Leave(AppletHost.PendingUrl);
            base.OnPreRender(e);
            if (View == null || m_leaving) return;
            foreach (KeyValuePair<string, Control> pair in View.Live.ToList())
            {
                var control = pair.Value as IModelControl;
                if (control != null) control.Sync();
                else
                {
                    ControlModel model = View.Find(pair.Key);
                    if (model != null)
                    {
                        ControlBinding.ApplyAttributes(pair.Value, model);
                        pair.Value.Visible = model.Visible;
                    }
                }
            }
            if (Header != null && !string.IsNullOrEmpty(View.Title)) Title = View.Title;
            HtmlForm form = FormOf(this);
            if (View.MessageBox != null && form != null) form.Controls.AddAt(0, MessageBoxPanel(View.MessageBox));
        }

        private Panel MessageBoxPanel(MessageBoxModel box)
        {
            var panel = new Panel { CssClass = "messagebox" };
            if (!string.IsNullOrEmpty(box.Title))
                panel.Controls.Add(new LiteralControl("<b>" + HttpUtility.HtmlEncode(box.Title) + "</b><br />"));
            panel.Controls.Add(new LiteralControl("<span class=\"messagetext\">" + HttpUtility.HtmlEncode(box.Text) + "</span> "));
            string[] answers = box.Type == CmdShowMessageBox.MessageBoxType.YesNo ? new[] { "Yes", "No" } : new[] { "OK" };
            foreach (string answer in answers)
            {
                panel.Controls.Add(new HyperLink
                {
                    Text = answer,
                    CssClass = "answer",
                    NavigateUrl = ClientScript.GetPostBackClientHyperlink(Sink, "__msg~" + answer)
                });
                panel.Controls.Add(new LiteralControl(" "));
            }
            return panel;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!m_leaving) base.Render(writer);
        }

        protected override void OnUnload(EventArgs e)
        {
            if (View != null && View.LivePage == this)
            {
                View.LivePage = null;
                View.Live.Clear();
            }
            if (m_locked) System.Threading.Monitor.Exit(Welririx.Core.Business.DataStore.SyncRoot);
            m_locked = false;
            base.OnUnload(e);
        }
    }
}
