/*
 * Checks that stored feedback details come back after save and reload only when their type is
 * registered, and that clearing the data keeps just name and email.
 */
using brataza.ReportIssue.Helper;
using brataza.ReportIssue.TechSupportServices;
using Xunit;

namespace ReportIssue.Tests
{
    public class StorageTests
    {
        [Fact]
        public void FeedbackDetailsComeBackOnlyWhenTheirTypeIsSupported()
        {
            LocalStorageManager.InitLocalStorageManager();
            var storage = LocalStorageManager.Instance.LocalPropertyStorage;
            storage.AddSupportedTypes(typeof(FreshdeskData));
            var data = new FreshdeskData { Name = "Ann Lee", Email = "ann@example.com", Subject = "Hi", Attachment0 = "log.zip" };
            data.ClearExceptNameAndEmail();
            storage.Store("feedback.info", data);
            storage.Save();

            // A re-initialised manager returns null before the type is registered and Load runs;
            // registering the type first lets Load restore the saved entry.
            LocalStorageManager.InitLocalStorageManager();
            storage = LocalStorageManager.Instance.LocalPropertyStorage;
            Assert.Null(storage.Get("feedback.info"));

            storage.AddSupportedTypes(typeof(FreshdeskData));
            storage.Load();
            var restored = (FreshdeskData) storage.Get("feedback.info");
            Assert.Equal("Ann Lee", restored.Name);
            Assert.Equal("ann@example.com", restored.Email);
            // Subject and the attachment were cleared before saving, so they stay null after the
            // reload.
            Assert.Null(restored.Subject);
            Assert.Null(restored.Attachment0);
        }
    }
}
