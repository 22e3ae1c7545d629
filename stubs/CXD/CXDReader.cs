// Stand-in for the Welririx platform (not the real platform): the CXD reader, which gives
// the description of a member of a business object. Here the descriptions are the
// <summary> texts of the XML documentation file the build writes beside the assembly
// (where the assembly was loaded from, not its shadow copy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Welririx.Core.CXD
{
    public abstract class CXDReader : IDisposable
    {
        /// <summary>The description of the property, method or field of that name; "" when there is none.</summary>
        public abstract string GetDescForMember(Type p_type, string p_sMember);

        /// <summary>The description of the method with those parameter types; "" when there is none.</summary>
        public abstract string GetDescForMember(Type p_type, string p_sMember, List<Type> p_parameterTypes);

        public virtual void Dispose()
        {
        }
    }

    public class WelririxCXDReader : CXDReader
    {
        private readonly Dictionary<Assembly, Dictionary<string, string>> m_documents = new Dictionary<Assembly, Dictionary<string, string>>();

        private Dictionary<string, string> Document(Assembly assembly)
        {
            Dictionary<string, string> summaries;
            if (m_documents.TryGetValue(assembly, out summaries)) return summaries;
            summaries = new Dictionary<string, string>();
            string file = Path.ChangeExtension(new Uri(assembly.CodeBase).LocalPath, ".xml");
            if (!File.Exists(file)) file = Path.ChangeExtension(assembly.Location, ".xml");
            if (File.Exists(file))
            {
                var document = new XmlDocument();
                document.Load(file);
                foreach (XmlElement member in document.SelectNodes("/doc/members/member"))
                {
                    XmlNode summary = member.SelectSingleNode("summary");
                    if (summary != null) summaries[member.GetAttribute("name")] = string.Join(" ", summary.InnerText.Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            m_documents[assembly] = summaries;
            return summaries;
        }

        private static string TypeName(Type type)
        {
            return (type.FullName ?? type.Name).Replace('+', '.');
        }

        public override string GetDescForMember(Type p_type, string p_sMember)
        {
            if (p_type == null) return "";
            Dictionary<string, string> summaries = Document(p_type.Assembly);
            string prefix = TypeName(p_type) + "." + p_sMember;
            string found;
            if (summaries.TryGetValue("P:" + prefix, out found) || summaries.TryGetValue("F:" + prefix, out found)
                || summaries.TryGetValue("M:" + prefix, out found)) return found;
            found = summaries.Where(s => s.Key.StartsWith("M:" + prefix + "(")).Select(s => s.Value).FirstOrDefault();
            return found ?? "";
        }

        public override string GetDescForMember(Type p_type, string p_sMember, List<Type> p_parameterTypes)
        {
            if (p_type == null) return "";
            if (p_parameterTypes == null) return GetDescForMember(p_type, p_sMember);
            string id = "M:" + TypeName(p_type) + "." + p_sMember;
            if (p_parameterTypes.Count > 0) id += "(" + string.Join(",", p_parameterTypes.Select(TypeName).ToArray()) + ")";
            string found;
            return Document(p_type.Assembly).TryGetValue(id, out found) ? found : "";
        }
    }
}
