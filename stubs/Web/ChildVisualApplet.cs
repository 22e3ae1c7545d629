// Stand-in for the Welririx platform (not the real platform): the applet framework.
// An applet is created by moniker, kept in the session under an id that its pages carry
// (?aid=), and owns a stack of views (its page, then the popups it opened). It changes
// its pages through control models (AppletView), so it can act on a page other than the
// one being requested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] p_objArgs);
}

namespace Welririx.UI.Web
{
    public enum PageValidationMode
    {
        PageOnly
    }

    /// <summary>What raised the event being handled.</summary>
    public class ViewContext
    {
        public string SourceID { get; internal set; }
    }

    /// <summary>The business components of an applet, by id.</summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_components = new Dictionary<string, object>();

        public Result Add(object component, string id)
        {
            m_components[id] = component;
            return Result.Success;
        }

        public object GetByID(string id)
        {
            object component;
            return id != null && m_components.TryGetValue(id, out component) ? component : null;
        }
    }

    /// <summary>The applet's side of its pages: commands change controls on the current view.</summary>
    public class AppletPage
    {
        private readonly ChildVisualApplet m_applet;

        internal AppletPage(ChildVisualApplet applet)
        {
            m_applet = applet;
        }

        public Result AddCommand(Command command)
        {
            return command.Apply(m_applet.CurrentView);
        }
    }

    /// <summary>Creates applets for the host and keeps them in the session.</summary>
    public static class AppletHost
    {
        private const string RegistryKey = "Welririx.Applets";
        private const string NavigateKey = "Welririx.Navigate";
        private const string NextIdKey = "Welririx.NextApplet";

        private static Dictionary<int, ChildVisualApplet> Registry
        {
            get
            {
                var session = HttpContext.Current.Session;
                var registry = session[RegistryKey] as Dictionary<int, ChildVisualApplet>;
                if (registry == null)
                {
                    registry = new Dictionary<int, ChildVisualApplet>();
                    session[RegistryKey] = registry;
                }
                return registry;
            }
        }

        /// <summary>Creates the applet named by the moniker, registers it and sets its defaults.</summary>
        public static ChildVisualApplet Open(string moniker)
        {
            Type type = ServerApplication.FindType(moniker);
            if (type == null || !typeof(ChildVisualApplet).IsAssignableFrom(type)) return null;
            var applet = (ChildVisualApplet)Activator.CreateInstance(type);
            Dictionary<int, ChildVisualApplet> registry = Registry;
            var session = HttpContext.Current.Session;
            applet.Id = Converter.CastToInt(session[NextIdKey]) + 1;
            session[NextIdKey] = applet.Id;
            registry[applet.Id] = applet;
            applet.Run(applet.CallSetDefaultValues);
            return applet;
        }

        /// <summary>Opens an applet for a host page: when it closes, closed gets its values and the browser goes to returnUrl.</summary>
        public static ChildVisualApplet Open(string moniker, string returnUrl, EventDelegate closed)
        {
            ChildVisualApplet applet = Open(moniker);
            if (applet != null)
            {
                applet.ReturnUrl = returnUrl;
                applet.Closed = closed;
            }
            return applet;
        }

        public static ChildVisualApplet Get(int id)
        {
            ChildVisualApplet applet;
            return Registry.TryGetValue(id, out applet) ? applet : null;
        }

        internal static void Remove(ChildVisualApplet applet)
        {
            Registry.Remove(applet.Id);
        }

        /// <summary>The page the browser is sent to when this request ends, if any.</summary>
        public static string PendingUrl
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[NavigateKey] as string; }
            internal set { if (HttpContext.Current != null) HttpContext.Current.Items[NavigateKey] = value; }
        }

        /// <summary>Sends the browser to the page an applet asked for.</summary>
        public static bool Navigate()
        {
            string url = PendingUrl;
            if (url == null) return false;
            HttpContext.Current.Response.Redirect(url, false);
            HttpContext.Current.ApplicationInstance.CompleteRequest();
            return true;
        }
    }

    public abstract class ChildVisualApplet
    {
        private readonly Dictionary<string, object> m_state = new Dictionary<string, object>();
        private readonly List<AppletView> m_views = new List<AppletView>();
        private readonly ComponentList m_components = new ComponentList();
        private readonly ViewContext m_context = new ViewContext();
        private readonly AppletPage m_page;
        private ApplicationUser m_user;

        internal int Id;
        internal ChildVisualApplet Parent;
        internal EventDelegate ParentCallback;
        internal string ReturnUrl;
        internal EventDelegate Closed;
        internal AppletView CurrentView;

        protected ChildVisualApplet()
        {
            m_page = new AppletPage(this);
            IsClean = true;
        }

        #region Pages and views

        protected virtual string PageUrl
        {
            get { return ""; }
        }

        /// <summary>Folder of the applet's pages: the site root, then its namespace after "Welririx." as folders.</summary>
        protected string PagePath
        {
            get
            {
                string root = (HostingEnvironment.ApplicationVirtualPath ?? "/").TrimEnd('/');
                string space = GetType().Namespace ?? "";
                if (space.StartsWith("Welririx.", StringComparison.Ordinal)) space = space.Substring("Welririx.".Length);
                return root + "/" + space.Replace('.', '/');
            }
        }

        internal static string Normalize(string url)
        {
            url = url ?? "";
            while (url.Contains("//")) url = url.Replace("//", "/");
            if (url.StartsWith("~")) url = VirtualPathUtility.ToAbsolute(url);
            return url;
        }

        internal AppletView TopView
        {
            get { return m_views.Count == 0 ? null : m_views[m_views.Count - 1]; }
        }

        /// <summary>The view of the page at that path; the views opened above it are dropped.</summary>
        internal AppletView ViewFor(string path)
        {
            int index = m_views.FindLastIndex(v => string.Equals(v.Url, Normalize(path), StringComparison.OrdinalIgnoreCase));
            if (index < 0) return null;
            m_views.RemoveRange(index + 1, m_views.Count - index - 1);
            return m_views[index];
        }

        internal void Navigate(AppletView view)
        {
            AppletHost.PendingUrl = view.Url + "?aid=" + Id;
        }

        public virtual Result InitView()
        {
            return SetViewPage(PageUrl);
        }

        public virtual Result InitView(object p_objArgument)
        {
            return InitView();
        }

        protected Result SetViewPage(string url)
        {
            m_views.Clear();
            var view = new AppletView(this, Normalize(url));
            m_views.Add(view);
            CurrentView = view;
            Navigate(view);
            return Result.Success;
        }

        protected Result SetViewTabTitle(string title)
        {
            if (CurrentView != null) CurrentView.Title = title;
            return Result.Success;
        }

        protected Result OpenModalWindow(string url, int width, int height, string title)
        {
            var view = new AppletView(this, Normalize(url)) { Title = title };
            m_views.Add(view);
            Navigate(view);
            return Result.Success;
        }

        protected Result CloseModalView(object value)
        {
            return Close(null, value as object[] ?? new[] { value }, true);
        }

        protected Result CloseModalView(string callback, object value)
        {
            return Close(callback, value as object[] ?? new[] { value }, true);
        }

        protected Result CloseModalView(bool closeWindow, params object[] values)
        {
            return Close(null, values, true);
        }

        protected Result CloseWindow()
        {
            return Close(null, new object[0], false);
        }

        private Result Close(string callback, object[] values, bool answer)
        {
            if (m_views.Count > 1)
            {
                m_views.RemoveAt(m_views.Count - 1);
                CurrentView = TopView;
                Navigate(CurrentView);
                return callback != null && answer ? InvokeEvent(callback, values) : Result.Success;
            }
            CleanUpStateSettings();
            AppletHost.Remove(this);
            if (Parent != null)
            {
                Parent.CurrentView = Parent.TopView;
                Parent.Navigate(Parent.CurrentView);
                if (answer && ParentCallback != null) return Parent.Run(() => ParentCallback(values));
                return Result.Success;
            }
            AppletHost.PendingUrl = Normalize(ReturnUrl ?? "~/Default.aspx");
            return answer && Closed != null ? Closed(values) : Result.Success;
        }

        /// <summary>Opens a child applet; callback gets its values when it closes.</summary>
        protected Result CallChildApplet(string moniker, EventDelegate callback, object[] args)
        {
            ChildVisualApplet child = AppletHost.Open(moniker);
            if (child == null) return new Result(this, 1, ResultSeverity.Error, "No applet " + moniker + ".");
            child.Parent = this;
            child.ParentCallback = callback;
            args = args ?? new object[0];
            MethodInfo initView = child.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "InitView" && m.GetParameters().Length == args.Length);
            if (initView == null) return new Result(this, 1, ResultSeverity.Error, "No InitView for " + moniker + ".");
            return child.Run(() => (Result)initView.Invoke(child, args));
        }

        protected Result SwapView(string containerId, string url)
        {
            ControlModel container = CurrentView == null ? null : CurrentView.Find(containerId);
            if (container == null || !typeof(UserControlContainer).IsAssignableFrom(container.ControlType))
                return new Result(this, 1, ResultSeverity.Error, "No container " + containerId + ".");
            CurrentView.RemoveUnder(container.Name);
            container.Value = Normalize(url);
            var live = CurrentView.ControlOf(container) as UserControlContainer;
            if (live != null && live.Page != null) live.LoadView();
            return Result.Success;
        }

        #endregion

        #region Life cycle

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad(string p_sID)
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        public virtual Result DefaultSelectRule()
        {
            return Result.Success;
        }

        /// <summary>Empties the input controls of the current view.</summary>
        protected virtual Result DefaultClearRule()
        {
            foreach (ControlModel model in CurrentView.Models.ToList())
            {
                var control = CurrentView.ControlOf(model) as IModelControl;
                if (control is EditBox || control is CheckBox || control is DropDownBox) control.SetValue(null);
            }
            return Result.Success;
        }

        internal Result CallSetDefaultValues()
        {
            return SetDefaultValues();
        }

        internal Result CallInitialLoad()
        {
            return InitialLoad();
        }

        /// <summary>Runs applet code; a failure or exception is logged and shown to the user (unless a message is shown already).</summary>
        internal Result Run(Func<Result> action)
        {
            try
            {
                Result result = action() ?? Result.Success;
                if (!result.IsSuccess)
                {
                    Console.Error.WriteLine("[{0}] {1}", GetType().Name, result);
                    if (CurrentView != null && CurrentView.MessageBox == null)
                        CurrentView.MessageBox = new MessageBoxModel { Text = result.Message, Type = CmdShowMessageBox.MessageBoxType.Error };
                }
                return result;
            }
            catch (Exception exception)
            {
                while (exception is TargetInvocationException && exception.InnerException != null)
                    exception = exception.InnerException;
                Console.Error.WriteLine("[{0}] {1}", GetType().Name, exception);
                if (CurrentView != null)
                    CurrentView.MessageBox = new MessageBoxModel { Text = "An error occurred: " + exception.Message };
                return new Result(this, 1, ResultSeverity.Exception, exception.Message);
            }
        }

        /// <summary>Calls the public applet method of that name, with the values if it takes params object[].</summary>
        internal Result InvokeEvent(string name, object[] values)
        {
            values = values ?? new object[0];
            MethodInfo[] candidates = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name && typeof(Result).IsAssignableFrom(m.ReturnType)).ToArray();
            MethodInfo withValues = candidates.FirstOrDefault(m => m.GetParameters().Length == 1
                && m.GetParameters()[0].ParameterType == typeof(object[]));
            MethodInfo plain = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (withValues != null && (values.Length > 0 || plain == null))
                return Run(() => (Result)withValues.Invoke(this, new object[] { values }));
            if (plain != null) return Run(() => (Result)plain.Invoke(this, null));
            return new Result(this, 1, ResultSeverity.Error, "No event method " + name + ".");
        }

        #endregion

        #region State, components, user

        protected Result SaveStateValue(string key, object value)
        {
            m_state[key] = value;
            return Result.Success;
        }

        protected object GetStateValue(string key)
        {
            object value;
            return key != null && m_state.TryGetValue(key, out value) ? value : null;
        }

        protected Result ClearStateValue(string key)
        {
            m_state.Remove(key);
            return Result.Success;
        }

        protected ComponentList CompList
        {
            get { return m_components; }
        }

        internal ComponentList Components
        {
            get { return m_components; }
        }

        protected ApplicationUser CurrentUser
        {
            get { return m_user ?? (m_user = ApplicationUser.Current); }
        }

        protected object NewComponent(string moniker)
        {
            return ServerApplication.NewComponent(moniker, CurrentUser);
        }

        protected object NewComponent(string moniker, ApplicationUser user)
        {
            return ServerApplication.NewComponent(moniker, user);
        }

        protected AppletPage Page
        {
            get { return m_page; }
        }

        protected ViewContext VContext
        {
            get { return m_context; }
        }

        internal string VContextSource
        {
            set { m_context.SourceID = value; }
        }

        protected PageValidationMode PageValidationMode { get; set; }

        protected bool IsClean { get; set; }

        #endregion

        #region Controls

        protected Control FindControl(string id)
        {
            return CurrentView == null ? null : CurrentView.ControlOf(CurrentView.Find(id));
        }

        /// <summary>The decorated name of the control with that id on the current view; null when it is not there.</summary>
        protected string GetDecoratedName(string id)
        {
            ControlModel model = CurrentView == null ? null : CurrentView.Find(id);
            return model == null ? null : model.Name;
        }

        private object ValueOf(ControlModel model)
        {
            var control = CurrentView.ControlOf(model) as IModelControl;
            return control == null ? null : control.GetValue();
        }

        private Result SetValueOf(ControlModel model, object value, string id)
        {
            var control = CurrentView == null ? null : CurrentView.ControlOf(model) as IModelControl;
            if (control == null) return new Result(this, 3, ResultSeverity.Error, "No control " + id + ".");
            control.SetValue(value);
            return Result.Success;
        }

        protected object GetControlValue(string name)
        {
            return CurrentView == null ? null : ValueOf(CurrentView.Find(name));
        }

        protected object GetControlValueContaining(string part)
        {
            return CurrentView == null ? null : ValueOf(CurrentView.FindContaining(part));
        }

        protected Result SetControlValue(string name, object value)
        {
            return SetValueOf(CurrentView == null ? null : CurrentView.Find(name), value, name);
        }

        protected Result SetControlValueContaining(string part, object value)
        {
            return SetValueOf(CurrentView == null ? null : CurrentView.FindContaining(part), value, part);
        }

        protected Result SetControlAttribute(string name, string attribute, string value)
        {
            ControlModel model = CurrentView == null ? null : CurrentView.Find(name);
            if (model == null) return new Result(this, 3, ResultSeverity.Error, "No control " + name + ".");
            var control = CurrentView.ControlOf(model) as IModelControl;
            if (control != null && attribute == "Text") control.SetValue(value);
            else if (attribute == "Visible") model.Visible = Converter.StringToBoolean(value);
            else if (attribute == "Enabled") model.Enabled = Converter.StringToBoolean(value);
            else model.Attributes[attribute] = value;
            return Result.Success;
        }

        /// <summary>Checks the required controls of the current view and marks the empty ones.</summary>
        protected bool ValidatePageControls()
        {
            bool valid = true;
            foreach (ControlModel model in CurrentView.Models.ToList())
            {
                if (!model.Required || !model.Visible || !model.Enabled) continue;
                if (Converter.CastToString(ValueOf(model)).Trim().Length > 0) continue;
                model.ValidationMessage = "Required";
                valid = false;
            }
            return valid;
        }

        #endregion

        #region Message boxes

        private Result ShowMessageBox(string title, string text, CmdShowMessageBox.MessageBoxType type, EventDelegate callback)
        {
            if (CurrentView == null) return new Result(this, 1, ResultSeverity.Error, "No view for the message.");
            CurrentView.MessageBox = new MessageBoxModel { Title = title, Text = text, Type = type, Callback = callback };
            return Result.Success;
        }

        protected Result OpenMessageBox(string text)
        {
            return ShowMessageBox(null, text, CmdShowMessageBox.MessageBoxType.OK, null);
        }

        protected Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type)
        {
            return ShowMessageBox(null, text, type, null);
        }

        protected Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate callback,
            CmdShowMessageBox.MessageBoxButton defaultButton)
        {
            return ShowMessageBox(null, text, type, callback);
        }

        protected Result OpenMessageBox(string title, string text, AppletPage page)
        {
            return ShowMessageBox(title, text, CmdShowMessageBox.MessageBoxType.Message, null);
        }

        #endregion
    }
}
