// Stand-in for the Welririx platform (not the real platform): what every Welririx
// control shares. A control keeps its state in a ControlModel of its page's AppletView,
// calls named applet methods through ASP.NET's own postback script, and can show a
// property of a component in the applet's CompList ("Bind"): it takes the property's
// value when its view is loaded, and writes what is posted or set back into it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A control whose state lives in a ControlModel.</summary>
    public interface IModelControl
    {
        ControlModel Model { get; set; }

        /// <summary>Takes the value the browser posted for the control.</summary>
        void TakePosted(NameValueCollection form);

        object GetValue();
        void SetValue(object value);

        /// <summary>Applies a postback action to the model; names the applet method to call, if any.</summary>
        bool HandleEvent(string action, string argument, out string method, out object[] args);

        /// <summary>Brings the ASP.NET side of the control in line with its model before rendering.</summary>
        void Sync();
    }

    public static class ControlBinding
    {
        /// <summary>Joins a control on a Welririx page to its model.</summary>
        internal static void Attach(Control control)
        {
            var page = control.Page as Page;
            if (page == null || page.View == null || string.IsNullOrEmpty(control.ID)) return;
            string container = ContainerName(control);
            string name = container.Length == 0 ? control.ID : container + "_" + control.ID;
            var modelControl = control as IModelControl;
            bool fresh = page.View.Models.All(m => m.Name != name);
            ControlModel model = page.View.Register(modelControl == null ? null : modelControl.Model,
                name, control.ID, control.GetType());
            object bound;
            if (fresh && TryRead(model, out bound)) model.Value = bound is bool ? bound : Converter.CastToString(bound);
            if (modelControl != null) modelControl.Model = model;
            page.View.Live[name] = control;
        }

        /// <summary>The decorated name of the containers a control sits in.</summary>
        internal static string ContainerName(Control control)
        {
            var names = new List<string>();
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
                if (parent is UserControlContainer) names.Insert(0, parent.ID);
            return string.Join("_", names.ToArray());
        }

        /// <summary>Registers the plain ASP.NET controls with an id under root (Welririx controls register themselves).</summary>
        internal static void RegisterPlain(Control root, AppletView view)
        {
            foreach (Control child in root.Controls)
            {
                if (child is IModelControl) { if (!(child is Grid) && !(child is Tree)) RegisterPlain(child, view); continue; }
                if (!string.IsNullOrEmpty(child.ID) && !(child is EventSink) && !(child is UserControl)) Attach(child);
                RegisterPlain(child, view);
            }
        }

        /// <summary>Sets the attributes an applet gave a plain control.</summary>
        internal static void ApplyAttributes(Control control, ControlModel model)
        {
            foreach (KeyValuePair<string, string> pair in model.Attributes)
            {
                PropertyInfo property = control.GetType().GetProperty(pair.Key);
                if (property != null && property.CanWrite && property.PropertyType == typeof(string))
                    property.SetValue(control, pair.Value, null);
                else if (control is System.Web.UI.WebControls.WebControl)
                    ((System.Web.UI.WebControls.WebControl)control).Attributes[pair.Key] = pair.Value;
            }
        }

        internal static string EventArgument(ControlModel model, string action, string argument)
        {
            return model.Name + "~" + action + (argument == null ? "" : "~" + argument);
        }

        /// <summary>Script that posts the action back (ASP.NET's own __doPostBack).</summary>
        internal static string PostBack(Control control, ControlModel model, string action, string argument)
        {
            var page = control.Page as Page;
            if (page == null || page.Sink == null) return "";
            return page.ClientScript.GetPostBackEventReference(page.Sink, EventArgument(model, action, argument));
        }

        internal static string PostBackLink(Control control, ControlModel model, string action, string argument)
        {
            var page = control.Page as Page;
            if (page == null || page.Sink == null) return "";
            return page.ClientScript.GetPostBackClientHyperlink(page.Sink, EventArgument(model, action, argument));
        }

        internal static string EventOf(ControlModel model, string action)
        {
            string method;
            return model.Events.TryGetValue(action, out method) ? method : null;
        }

        internal static void SetEvent(ControlModel model, string action, string method)
        {
            if (string.IsNullOrEmpty(method)) model.Events.Remove(action);
            else model.Events[action] = method;
        }

        internal static bool NamedEvent(ControlModel model, string action, out string method, out object[] args)
        {
            method = EventOf(model, action);
            args = new object[0];
            return method != null;
        }

        internal static void RenderValidation(HtmlTextWriter writer, ControlModel model)
        {
            if (string.IsNullOrEmpty(model.ValidationMessage)) return;
            writer.Write("<span class=\"validation\">" + HttpUtility.HtmlEncode(model.ValidationMessage) + "</span>");
        }

        #region Component binding

        private static bool Resolve(ControlModel model, out object target, out PropertyInfo property)
        {
            target = null;
            property = null;
            if (string.IsNullOrEmpty(model.Bind) || model.View == null) return false;
            string[] parts = model.Bind.Split('.');
            target = model.View.Applet.Components.GetByID(parts[0]);
            for (int i = 1; target != null && i < parts.Length; i++)
            {
                property = target.GetType().GetProperty(parts[i]);
                if (property == null) return false;
                if (i < parts.Length - 1) target = property.GetValue(target, null);
            }
            return target != null && property != null;
        }

        /// <summary>The value of the bound component property, if the control is bound.</summary>
        internal static bool TryRead(ControlModel model, out object value)
        {
            object target;
            PropertyInfo property;
            value = null;
            if (!Resolve(model, out target, out property)) return false;
            value = property.GetValue(target, null);
            return true;
        }

        /// <summary>Writes a posted value into the bound component property.</summary>
        internal static void Write(ControlModel model, object value)
        {
            object target;
            PropertyInfo property;
            if (!Resolve(model, out target, out property) || !property.CanWrite) return;
            object converted;
            if (TryConvert(value, property.PropertyType, out converted)) property.SetValue(target, converted, null);
        }

        /// <summary>The items of the component collection a grid is bound to, one row each, a column per simple property.</summary>
        internal static System.Data.DataTable TableOf(ControlModel model)
        {
            var table = new System.Data.DataTable();
            var items = model.View.Applet.Components.GetByID(model.Bind) as System.Collections.IEnumerable;
            if (items == null) return table;
            PropertyInfo[] properties = null;
            foreach (object item in items)
            {
                if (properties == null)
                {
                    properties = item.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive
                        || p.PropertyType.IsEnum || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(DateTime))).ToArray();
                    foreach (PropertyInfo property in properties)
                        table.Columns.Add(property.Name, property.PropertyType.IsEnum ? typeof(string) : property.PropertyType);
                }
                table.Rows.Add(properties.Select(p => p.PropertyType.IsEnum ? Converter.CastToString(p.GetValue(item, null)) : p.GetValue(item, null)).ToArray());
            }
            return table;
        }

        internal static bool TryConvert(object value, Type type, out object converted)
        {
            converted = null;
            string text = Converter.CastToString(value).Trim();
            try
            {
                if (value != null && type.IsInstanceOfType(value)) converted = value;
                else if (type == typeof(string)) converted = Converter.CastToString(value);
                else if (type.IsEnum)
                {
                    if (text.Length == 0) return false;
                    converted = Enum.Parse(type, text, true);
                }
                else if (type == typeof(bool)) converted = Converter.StringToBoolean(text);
                else if (text.Length == 0) converted = type.IsValueType ? Activator.CreateInstance(type) : null;
                else converted = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException) { return false; }
            catch (ArgumentException) { return false; }
            catch (OverflowException) { return false; }
        }

        #endregion
    }

    /// <summary>The hidden target of every Welririx postback: "decoratedName~action[~argument]".</summary>
    public class EventSink : Control, IPostBackEventHandler
    {
        public void RaisePostBackEvent(string eventArgument)
        {
            var page = Page as Page;
            if (page != null) page.HandleEvent(eventArgument);
        }
    }
}
