/*
 * Runs FreshdeskService against the loopback stub server and checks the tickets it stores. The
 * cases are a feedback post, a problem report, a refused post, an unreachable address, and the
 * parsing and category helpers. The fixture gives one server per class, so tickets and the request
 * log pile up across tests; each test uses its own email and finds its ticket by it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using brataza.ReportIssue.Helper;
using brataza.ReportIssue.TechSupportServices;
using Freshdesk.Stub;
using Xunit;

namespace ReportIssue.Tests
{
    /// <summary>
    /// xUnit builds this once for the test class and disposes it after the last test, which closes
    /// the listener.
    /// </summary>
    public sealed class FreshdeskStubFixture : IDisposable
    {
        // The address that App.config's FreshdeskUri names.
        public FreshdeskServer Server { get; } = new FreshdeskServer("http://127.0.0.1:18765/");

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class FreshdeskTests : IClassFixture<FreshdeskStubFixture>
    {
        private const string placeholder = "[ELLEMEX_AUTO_TRANSLATED_STRING]";
        private readonly FreshdeskServer server;

        public FreshdeskTests(FreshdeskStubFixture fixture)
        {
            server = fixture.Server;
        }

        /// <summary>
        /// The description follows the layout that ReportIssueViewModel produces, ending with the
        /// placeholder that PostData replaces with the translation.
        /// </summary>
        private static FreshdeskData NewTicket(string email, string subject, string message, string groupId)
        {
            return new FreshdeskData
            {
                Name = "Ann Lee",
                Email = email,
                Subject = subject,
                OriginalMessage = message,
                Description = "Original:<br/>" + message + "<br/>Translated:<br/>" + placeholder,
                GroupId = groupId,
                Status = "2",
                Priority = "1"
            };
        }

        private static string TempFile(string name, byte[] content)
        {
            // A fresh GUID prefix keeps the files apart across runs; the server records only the
            // file name part.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private Ticket TicketOf(string email)
        {
            // Single throws when no ticket or more than one ticket has this email, so emails must
            // stay unique across the whole class.
            return server.Tickets.Single(t => t.Fields["email"] == email);
        }

        [Fact]
        public async Task FeedbackBecomesOneTicketWithAttachmentsTagsAndFeedbackGroup()
        {
            var data = NewTicket("ann@example.com", "[Ellemex 2020]General", "Works  well", FreshdeskService.desktopFeedbackGroupId);
            data.ccEmails = "boss@example.com";
            data.Category = FreshdeskService.Application2Catagory("Ellemex Express");
            data.Attachment0 = TempFile("log.zip", new byte[] { 1, 2, 3 });
            data.Attachment1 = TempFile("screenshot.zip", new byte[] { 4, 5 });

            Assert.True(await FreshdeskService.Instance.PostData(data, "{\"tags\":[\"NKH+\",\"Ellemex Express\"]}", true));

            Ticket ticket = TicketOf("ann@example.com");
            Assert.Equal("Ann Lee", ticket.Fields["name"]);
            Assert.Equal("[Ellemex 2020]General", ticket.Fields["subject"]);
            // The placeholder is replaced by the message as the translator returned it, here
            // unchanged, with spaces as &nbsp;. The original part keeps its two plain spaces as
            // sent.
            Assert.Equal("Original:<br/>Works  well<br/>Translated:<br/>Works&nbsp;&nbsp;well", ticket.Fields["description"]);
            Assert.Equal("boss@example.com", ticket.Fields["cc_emails[]"]);
            Assert.Equal("Ellemex BurningROM / Ellemex Express", ticket.Fields["custom_fields[category]"]);
            Assert.Equal(new[] { Path.GetFileName(data.Attachment0), Path.GetFileName(data.Attachment1) }, ticket.Attachments.Select(a => a.FileName));
            Assert.Equal(new byte[] { 1, 2, 3 }, ticket.Attachments[0].Content);
            Assert.Equal(new byte[] { 4, 5 }, ticket.Attachments[1].Content);
            // Tags and group id are set only by the server's PUT, so these checks show that
            // PostData updates the ticket after creating it.
            Assert.Equal(new[] { "NKH+", "Ellemex Express" }, ticket.Tags);
            Assert.Equal(FreshdeskService.desktopFeedbackGroupId, ticket.GroupId);
        }

        [Fact]
        public async Task ProblemReportGoesToTechSupportWithItsSubjectTranslated()
        {
            var data = NewTicket("bob@example.com", "Crash", "It crashes", FreshdeskService.techSupportGroupId);

            Assert.True(await FreshdeskService.Instance.PostData(data, "{\"tags\":[\"NKH+\"]}", false));

            Ticket ticket = TicketOf("bob@example.com");
            // With false as the third argument, the translated part starts with the subject line.
            Assert.EndsWith("Translated:<br/>Subject:&nbsp;Crash<br/>It&nbsp;crashes", ticket.Fields["description"]);
            Assert.Equal(FreshdeskService.techSupportGroupId, ticket.GroupId);
            Assert.Equal(new[] { "NKH+" }, ticket.Tags);
        }

        [Fact]
        public async Task RefusedPostReturnsFalseAndSendsNoUpdate()
        {
            // PUTs are counted first because earlier tests in the class already sent some. A POST
            // refused with 400 for the missing email must add none.
            int puts = server.Requests.Count(r => r.StartsWith("PUT"));
            var data = NewTicket(null, "No address", "Hello", FreshdeskService.desktopFeedbackGroupId);

            Assert.False(await FreshdeskService.Instance.PostData(data, "{\"tags\":[\"NKH+\"]}", true));

            Assert.Contains("POST /api/v2/tickets 400", server.Requests);
            Assert.Equal(puts, server.Requests.Count(r => r.StartsWith("PUT")));
        }

        [Fact]
        public async Task UnreachableServerIsAnUnsuccessfulResult()
        {
            // Nothing of the stub server listens at this port, so the connection fails and the
            // helper must report an unsuccessful result rather than throw.
            HttpResult result = await HttpHelper.CreateHttpHelper().PutAsync("http://127.0.0.1:9/api/v2/tickets/1", "{}", "Basic eDp4");

            Assert.False(result.IsSucceeded);
        }

        [Fact]
        public void AnswerParsingAndCategories()
        {
            // Truncated JSON gives null, and a numeric id is read into the string Id as "42".
            Assert.Null(FreshdeskService.Instance.FormJson("{\"id\": "));
            Assert.Equal("42", FreshdeskService.Instance.FormJson("{\"id\": 42, \"tags\": []}").Id);
            Assert.Equal("Ellemex Video", FreshdeskService.Application2Catagory("Ellemex Video"));
            Assert.Equal("Ellemex KnowHow or KnowHow Plus", FreshdeskService.Application2Catagory("Ellemex KnowHow"));
            // An application with no mapping falls back to Others.
            Assert.Equal("Others", FreshdeskService.Application2Catagory("Notepad"));
        }
    }
}
