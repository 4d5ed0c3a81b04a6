using System;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Proxy for the host's page callback, called by reflection like AppLoggerWrapper.
    /// </summary>
    internal class ContextAssistCallbackWrapper : IContextAssistCallback
    {
        private readonly object _callback;
        private readonly MethodInfo _methodGoBack;
        private readonly MethodInfo _methodProcessing;
        private readonly MethodInfo _methodProcessed;

        /// <summary>
        /// The three methods are resolved once and then invoked by reflection on every call.
        /// </summary>
        public ContextAssistCallbackWrapper(object callback)
        {
            Type type = HostObject.CheckInterface(callback, "callback", "brataza.ReportIssue.IContextAssistCallback");
            _callback = callback;
            _methodGoBack = HostObject.GetMethod(type, "GoBack");
            _methodProcessing = HostObject.GetMethod(type, "Processing");
            _methodProcessed = HostObject.GetMethod(type, "Processed");
        }

        public void GoBack()
        {
            HostObject.Invoke(_methodGoBack, _callback);
        }

        public void Processing()
        {
            HostObject.Invoke(_methodProcessing, _callback);
        }

        public void Processed()
        {
            HostObject.Invoke(_methodProcessed, _callback);
        }
    }
}
