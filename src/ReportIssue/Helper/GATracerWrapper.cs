using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Proxy for the host's analytics tracer, called by reflection like AppLoggerWrapper.
    /// </summary>
    internal class GATracerWrapper : IGATracer
    {
        private readonly object _tracer;
        private readonly MethodInfo _methodSendEvent;

        public GATracerWrapper(object tracer)
        {
            // SendEvent is resolved once. The arguments are passed on in the interface's order.
            _methodSendEvent = HostObject.GetMethod(HostObject.CheckInterface(tracer, "tracer", "brataza.ReportIssue.IGATracer"), "SendEvent");
            _tracer = tracer;
        }

        public void SendEvent(string product, string category, string action, string label, int value, int nonInteraction)
        {
            HostObject.Invoke(_methodSendEvent, _tracer, product, category, action, label, value, nonInteraction);
        }
    }
}
