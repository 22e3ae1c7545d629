// Stand-in for the Welririx platform (not the real platform): the attribute that hides a
// business object or member from users, and the reflection helpers that honour it.
using System;
using System.Linq;
using System.Reflection;
using Welririx.Core.Attributes;

namespace Welririx.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method, Inherited = true)]
    public class ClientVisibility : Attribute
    {
        [Flags]
        public enum VisibilityLevel
        {
            Visible = 0,
            NotVisible = 1
        }

        private readonly VisibilityLevel m_level;

        public ClientVisibility(VisibilityLevel p_level)
        {
            m_level = p_level;
        }

        public bool IsOptionSet(VisibilityLevel p_level)
        {
            return (m_level & p_level) == p_level;
        }
    }
}

namespace Welririx.Core
{
    public static class MethodSet
    {
        public static T GetTypeAttribute<T>(Type p_type, bool p_bInherit) where T : Attribute
        {
            return p_type == null ? null : (T)Attribute.GetCustomAttribute(p_type, typeof(T), p_bInherit);
        }
    }

    public static class ReflectionUtils
    {
        /// <summary>The public members of that kind declared by the type, less those marked with the level.</summary>
        public static Result GetFilteredMembers(Type p_type, ClientVisibility.VisibilityLevel p_level, MemberTypes p_memberType, ref MemberInfo[] p_members)
        {
            if (p_type == null) return new Result(null, 1, ResultSeverity.Error, "No type to read members from.");
            p_members = p_type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(m => (m.MemberType & p_memberType) != 0)
                .Where(m =>
                {
                    var visibility = (ClientVisibility)Attribute.GetCustomAttribute(m, typeof(ClientVisibility), true);
                    return visibility == null || !visibility.IsOptionSet(p_level);
                })
                .OrderBy(m => m.Name)
                .ToArray();
            return Result.Success;
        }
    }
}
