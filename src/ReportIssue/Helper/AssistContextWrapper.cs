using System;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Proxy for the host's assist context; each property is read from the host object on every
    /// get.
    /// </summary>
    internal class AssistContextWrapper : IAssistContext
    {
        private readonly object _context;
        private readonly PropertyInfo _contextPath;
        private readonly PropertyInfo _application;
        private readonly PropertyInfo _version;
        private readonly PropertyInfo _product;
        private readonly PropertyInfo _attachmentPath;

        /// <summary>
        /// The properties are looked up once here. Each get reads the host object again, so later
        /// changes on the host side show through.
        /// </summary>
        public AssistContextWrapper(object context)
        {
            Type type = HostObject.CheckInterface(context, "context", "brataza.ReportIssue.IAssistContext");
            _context = context;
            _contextPath = HostObject.GetProperty(type, "ContextPath");
            _application = HostObject.GetProperty(type, "Application");
            _version = HostObject.GetProperty(type, "Version");
            _product = HostObject.GetProperty(type, "Product");
            _attachmentPath = HostObject.GetProperty(type, "AttachmentPath");
        }

        public string ContextPath
        {
            // The "as" cast gives null for a null or non-string value instead of throwing.
            get { return HostObject.Read(_contextPath, _context) as string; }
        }

        public string Application
        {
            get { return HostObject.Read(_application, _context) as string; }
        }

        public string Version
        {
            get { return HostObject.Read(_version, _context) as string; }
        }

        public string Product
        {
            get { return HostObject.Read(_product, _context) as string; }
        }

        public string AttachmentPath
        {
            get { return HostObject.Read(_attachmentPath, _context) as string; }
        }
    }
}
