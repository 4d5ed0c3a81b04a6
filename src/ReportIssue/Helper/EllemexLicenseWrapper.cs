using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Proxy for the host's licence service. The host's info objects are read by reflection into
    /// this library's IEllemexLicenseInfo.
    /// </summary>
    internal class EllemexLicenseWrapper : IEllemexLicense
    {
        private readonly object _license;
        private readonly MethodInfo _methodGetInformation;
        private readonly MethodInfo _methodGetInformationList;

        public EllemexLicenseWrapper(object license)
        {
            var type = HostObject.CheckInterface(license, "license", "brataza.ReportIssue.IEllemexLicense");
            _license = license;
            _methodGetInformation = HostObject.GetMethod(type, "GetInformation");
            _methodGetInformationList = HostObject.GetMethod(type, "GetInformationList");
        }

        public IEllemexLicenseInfo GetInformation(string productName)
        {
            return ToLicenseInfo(HostObject.Invoke(_methodGetInformation, _license, productName));
        }

        public IEnumerable<IEllemexLicenseInfo> GetInformationList()
        {
            var infos = HostObject.Invoke(_methodGetInformationList, _license) as IEnumerable;
            // A result that is null or not enumerable gives null, not an empty list. A null item
            // stays null. ToList copies the items, so later host changes don't show.
            return infos?.Cast<object>().Select(ToLicenseInfo).ToList();
        }

        private static IEllemexLicenseInfo ToLicenseInfo(object info)
        {
            if (info == null)
            {
                return null;
            }

            // Properties are looked up on each item's own runtime type, on every call.
            var type = info.GetType();
            // The int cast unboxes. A null ProductGroupId throws NullReferenceException, and a
            // value that is not a boxed int throws InvalidCastException.
            return new LicenseInfo
            {
                ProductName = HostObject.Read(HostObject.GetProperty(type, "ProductName"), info) as string,
                ProductGroupId = (int) HostObject.Read(HostObject.GetProperty(type, "ProductGroupId"), info),
                SerialNo = HostObject.Read(HostObject.GetProperty(type, "SerialNo"), info) as string
            };
        }

        /// <summary>
        /// The result is a snapshot of the host's values at the time of the call.
        /// </summary>
        private class LicenseInfo : IEllemexLicenseInfo
        {
            public string ProductName { get; set; }
            public int ProductGroupId { get; set; }
            public string SerialNo { get; set; }
        }
    }
}
