/*
 * Checks the wrappers that adapt host objects to the plug-in's interfaces. Each host class
 * implements one interface and records what reaches it. The tests confirm that calls pass through
 * unchanged and that a throwing host logger call does not surface. They also confirm that a
 * constructor rejects null or an object lacking the expected interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using brataza.ReportIssue;
using brataza.ReportIssue.Helper;
using Xunit;

namespace ReportIssue.Tests
{
    /// <summary>
    /// Objects as the host hands them in: they implement the plug-in's interfaces.
    /// </summary>
    public class HostLogger : IAppLogger
    {
        /// <summary>
        /// Each call appends "level tag content", the exact form the assertions compare against.
        /// </summary>
        public List<string> Lines { get; } = new List<string>();
        public void Debug(string content, string tag) { Lines.Add("Debug " + tag + " " + content); }
        public void Error(string content, string tag) { Lines.Add("Error " + tag + " " + content); }
        public void Log(string content, string tag) { Lines.Add("Log " + tag + " " + content); }
        public void Tedius(string content, string tag) { Lines.Add("Tedius " + tag + " " + content); }
        /// <summary>
        /// Warn throws, which lets the logger test check that a failing host call is absorbed by
        /// the wrapper.
        /// </summary>
        public void Warn(string content, string tag) { throw new InvalidOperationException("host failure"); }
    }

    public class HostStorage : IPropertyStorage
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        public List<Type> Types { get; } = new List<Type>();
        public void AddSupportedTypes(params Type[] types) { Types.AddRange(types); }
        public void Delete(string key) { Values.Remove(key); }
        /// <summary>
        /// An absent key gives null, which the wrapper test relies on after Delete.
        /// </summary>
        public object Get(string key) { return Values.TryGetValue(key, out object value) ? value : null; }
        /// <summary>
        /// Load and Save do nothing; values live only in the dictionary.
        /// </summary>
        public void Load() { }
        public void Save() { }
        public void Store(string key, object value) { Values[key] = value; }
    }

    public class HostContext : IAssistContext
    {
        public string ContextPath => "Burn/Disc";
        public string Application => "Ellemex Burning ROM";
        public string Version => "22.0.1";
        public string Product => "Ellemex 2020 Platinum";
        /// <summary>
        /// AttachmentPath is null so the wrapper's handling of a missing path can be checked.
        /// </summary>
        public string AttachmentPath => null;
    }

    public class HostCallback : IContextAssistCallback
    {
        public List<string> Calls { get; } = new List<string>();
        public void GoBack() { Calls.Add("GoBack"); }
        public void Processing() { Calls.Add("Processing"); }
        public void Processed() { Calls.Add("Processed"); }
    }

    public class HostTracer : IGATracer
    {
        public string Event { get; private set; }
        public void SendEvent(string product, string category, string action, string label, int value, int nonInteraction)
        {
            // All six arguments are joined with '|' into one string, e.g. value 1 and
            // nonInteraction 0 end the string with "|1|0".
            Event = string.Join("|", product, category, action, label, value, nonInteraction);
        }
    }

    public class HostLicenseInfo : IEllemexLicenseInfo
    {
        public string ProductName { get; set; }
        public int ProductGroupId { get; set; }
        public string SerialNo { get; set; }
    }

    public class HostLicense : IEllemexLicense
    {
        /// <summary>
        /// Two licences in a fixed order, 1036 then 1024, which the list assertion expects back
        /// unchanged.
        /// </summary>
        private readonly HostLicenseInfo[] infos =
        {
            new HostLicenseInfo { ProductName = "Ellemex 2020 Platinum", ProductGroupId = 1036, SerialNo = "SN-1036" },
            new HostLicenseInfo { ProductName = "Ellemex 11", ProductGroupId = 1024, SerialNo = "SN-1024" }
        };

        /// <summary>
        /// Matches the product name exactly; an unknown name gives null through FirstOrDefault.
        /// </summary>
        public IEllemexLicenseInfo GetInformation(string productName) { return infos.FirstOrDefault(i => i.ProductName == productName); }
        public IEnumerable<IEllemexLicenseInfo> GetInformationList() { return infos; }
    }

    public class WrapperTests
    {
        [Fact]
        public void LoggerAndStorageCallsReachTheHostObject()
        {
            var host = new HostLogger();
            var logger = new AppLoggerWrapper(host);
            logger.Debug("one", "t");
            logger.Tedius("two", "t");
            // The host throws here, yet the call returns normally.
            logger.Warn("lost", "t");
            // Warn left no line, and the other two calls appear in call order.
            Assert.Equal(new[] { "Debug t one", "Tedius t two" }, host.Lines);

            var storage = new HostStorage();
            var wrapper = new AppPropStorageWrapper(storage);
            // The type array reaches the host as given, which the last assertion checks.
            wrapper.AddSupportedTypes(new[] { typeof(string), typeof(int) });
            wrapper.Store("k", 5);
            // The stored int comes back boxed, and Assert.Equal compares it with 5 by value.
            Assert.Equal(5, wrapper.Get("k"));
            wrapper.Delete("k");
            Assert.Null(wrapper.Get("k"));
            Assert.Equal(new[] { typeof(string), typeof(int) }, storage.Types);
        }

        [Fact]
        public void ObjectsWithoutTheInterfaceAreRefused()
        {
            // A host implementing a different interface gives ArgumentException, while null given
            // to the callback wrapper gives ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new AppLoggerWrapper(new HostStorage()));
            Assert.Throws<ArgumentException>(() => new AppPropStorageWrapper(new HostLogger()));
            Assert.Throws<ArgumentException>(() => new AssistContextWrapper(new HostCallback()));
            Assert.Throws<ArgumentNullException>(() => new ContextAssistCallbackWrapper(null));
        }

        [Fact]
        public void ContextCallbackTracerAndLicenceReachTheHost()
        {
            var context = new AssistContextWrapper(new HostContext());
            Assert.Equal("Burn/Disc", context.ContextPath);
            // Application and Version are joined only to check both in one assertion.
            Assert.Equal("Ellemex Burning ROM 22.0.1", context.Application + " " + context.Version);
            Assert.Equal("Ellemex 2020 Platinum", context.Product);
            Assert.Null(context.AttachmentPath);

            var host = new HostCallback();
            var callback = new ContextAssistCallbackWrapper(host);
            callback.Processing();
            callback.Processed();
            callback.GoBack();
            // Exact list equality shows each call arrived once and in the order made.
            Assert.Equal(new[] { "Processing", "Processed", "GoBack" }, host.Calls);

            var tracer = new HostTracer();
            new GATracerWrapper(tracer).SendEvent("Ellemex 11", "Level1", "Ellemex Video", "LiveGuide", 1, 0);
            Assert.Equal("Ellemex 11|Level1|Ellemex Video|LiveGuide|1|0", tracer.Event);

            var license = new EllemexLicenseWrapper(new HostLicense());
            IEllemexLicenseInfo info = license.GetInformation("Ellemex 11");
            // The wrapped info exposes the host's name, group id and serial unchanged.
            Assert.Equal("Ellemex 11 1024 SN-1024", info.ProductName + " " + info.ProductGroupId + " " + info.SerialNo);
            Assert.Null(license.GetInformation("Unknown"));
            // The list keeps the host's order.
            Assert.Equal(new[] { 1036, 1024 }, license.GetInformationList().Select(i => i.ProductGroupId));
        }
    }
}
