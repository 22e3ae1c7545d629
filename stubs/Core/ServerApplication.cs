// Stand-in for the Welririx platform (not the real platform): the server application
// (component creation by moniker, type and assembly lookup, agency name, message texts)
// and the signed-in user. Sign-in is not rebuilt: permissions come from Web.config.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Welririx.Core.Business;

namespace Welririx.Core
{
    /// <summary>The signed-in user; HasAccess answers from the GrantedPermissions setting.</summary>
    public class ApplicationUser
    {
        private readonly HashSet<int> m_granted;

        public ApplicationUser(IEnumerable<int> granted)
        {
            m_granted = new HashSet<int>(granted);
        }

        public static ApplicationUser Current
        {
            get
            {
                string setting = ConfigurationManager.AppSettings["GrantedPermissions"] ?? "";
                return new ApplicationUser(setting.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => Converter.CastToInt(s)));
            }
        }

        public bool HasAccess(int permission)
        {
            return m_granted.Contains(permission);
        }
    }

    /// <summary>Names a component: the assembly, namespace and class behind "productfamily.businessobject".</summary>
    public class Moniker
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string ClassName { get; set; }
        public Assembly Assembly { get; set; }
    }

    public static class ServerApplication
    {
        private static string s_agencyName;
        private static string s_binDirectory;
        private static List<Assembly> s_assemblies;

        /// <summary>The agency (customer) whose business objects live under AgencyName + ".".</summary>
        public static string AgencyName
        {
            get { return s_agencyName ?? ConfigurationManager.AppSettings["AgencyName"] ?? ""; }
            set { s_agencyName = value; }
        }

        /// <summary>Folder whose assemblies make up the site (the web bin folder).</summary>
        public static string BinDirectory
        {
            get
            {
                if (s_binDirectory != null) return s_binDirectory;
                return HostingEnvironment.IsHosted ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory;
            }
            set { s_binDirectory = value; s_assemblies = null; }
        }

        /// <summary>The site's own assemblies: every assembly in the bin folder.</summary>
        public static IList<Assembly> SiteAssemblies
        {
            get
            {
                if (s_assemblies != null) return s_assemblies;
                var result = new List<Assembly>();
                foreach (string file in Directory.GetFiles(BinDirectory, "*.dll"))
                {
                    try { result.Add(Assembly.Load(AssemblyName.GetAssemblyName(file))); }
                    catch (BadImageFormatException) { }
                    catch (FileLoadException) { }
                }
                return s_assemblies = result;
            }
        }

        public static Type FindType(string fullName)
        {
            foreach (Assembly assembly in SiteAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()))
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null) return type;
            }
            return null;
        }

        public static Result GetType(string moniker, ref Type type)
        {
            type = FindType(moniker);
            return type != null ? Result.Success
                : new Result(null, 1, ResultSeverity.Error, "No type for moniker " + moniker + ".");
        }

        public static Result GetMoniker(string componentName, bool loadAssembly, ref Moniker moniker)
        {
            Type type = FindType(componentName);
            if (type == null)
                return new Result(null, 1, ResultSeverity.Error, "No component named " + componentName + ".");
            moniker = new Moniker { Name = componentName, Namespace = type.Namespace, ClassName = type.Name };
            if (loadAssembly) moniker.Assembly = type.Assembly;
            return Result.Success;
        }

        public static Result LoadMonikerAssembly(Moniker moniker)
        {
            if (moniker == null) return new Result(null, 1, ResultSeverity.Error, "No moniker.");
            Type type = FindType(moniker.Namespace + "." + moniker.ClassName);
            if (type == null)
                return new Result(null, 1, ResultSeverity.Error, "No assembly for " + moniker.Name + ".");
            moniker.Assembly = type.Assembly;
            return Result.Success;
        }

        public static object NewComponent(string moniker, ApplicationUser user)
        {
            Type type = FindType(moniker);
            if (type == null) return null;
            object component = Activator.CreateInstance(type);
            var business = component as BusinessComponent;
            if (business != null) business.User = user;
            return component;
        }

        /// <summary>Message texts by id, read from the file named by the MessageFile setting.</summary>
        public static class Strings
        {
            private static Dictionary<string, string> s_texts;

            public static string MessageFile
            {
                get
                {
                    string setting = ConfigurationManager.AppSettings["MessageFile"] ?? "~/App_Data/Messages.xml";
                    return HostingEnvironment.IsHosted ? HostingEnvironment.MapPath(setting) : setting;
                }
            }

            private static bool TryGet(string id, out string text)
            {
                if (s_texts == null)
                {
                    var texts = new Dictionary<string, string>();
                    var document = new XmlDocument();
                    document.Load(MessageFile);
                    foreach (XmlElement element in document.SelectNodes("/messages/message"))
                        texts[element.GetAttribute("id")] = element.InnerText.Trim();
                    s_texts = texts;
                }
                return s_texts.TryGetValue(id ?? "", out text);
            }

            /// <summary>The text of the message, with the argument in place of {0}.</summary>
            public static string LoadLocalString(string id, object owner, string argument)
            {
                string text;
                if (!TryGet(id, out text)) return id;
                return text.Replace("{0}", argument ?? "");
            }

            public static Result LoadLocalString(ref string text, object owner, string id)
            {
                string found;
                if (!TryGet(id, out found))
                    return new Result(owner, 1, ResultSeverity.Error, "No message text for " + id + ".");
                text = found;
                return Result.Success;
            }

            public static Result LoadLocalString(out string text, Welririx.UI.Web.ChildVisualApplet owner, string id)
            {
                text = id;
                return LoadLocalString(ref text, (object)owner, id);
            }
        }
    }
}
