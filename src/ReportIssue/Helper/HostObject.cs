using System;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Shared checks of the wrappers over host objects: the object must implement the interface of
    /// that full name (the host's copy of it is another Type), its members are resolved up front,
    /// and a failing call is logged rather than thrown.
    /// </summary>
    internal static class HostObject
    {
        public static Type CheckInterface(object obj, string paramName, string interfaceFullName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(paramName);
            }

            Type type = obj.GetType();
            if (type.GetInterface(interfaceFullName) == null)
            {
                throw new ArgumentException("Not driven from " + interfaceFullName);
            }
            return type;
        }

        public static MethodInfo GetMethod(Type type, string name)
        {
            MethodInfo method = type.GetMethod(name);
            if (method == null)
            {
                throw new ArgumentException(type.Name + " is not correct, missing " + name);
            }
            return method;
        }

        public static PropertyInfo GetProperty(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name);
            if (property == null)
            {
                throw new ArgumentException(type.Name + " is not correct, missing " + name);
            }
            return property;
        }

        public static object Invoke(MethodInfo method, object target, params object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (Exception ex)
            {
                Logger.Error("Fail to call " + method.Name + " " + ex.ToString(), "general.rs");
                return null;
            }
        }

        public static object Read(PropertyInfo property, object target)
        {
            return Invoke(property.GetGetMethod(), target);
        }
    }
}
