using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Outcome of one request. Content holds the response body, or is null when no answer came.
    /// </summary>
    internal class HttpResult
    {
        public bool IsSucceeded { get; set; }
        public Stream Content { get; set; }
    }

    internal sealed class HttpHelper
    {
        private const string tag = "HttpHelper";

        /// <summary>
        /// One client per helper, reused for every request it sends.
        /// </summary>
        private readonly HttpClient client = new HttpClient();

        private HttpHelper()
        {
        }

        public static HttpHelper CreateHttpHelper()
        {
            return new HttpHelper();
        }

        /// <summary>
        /// Posts data as multipart/form-data: every non-null string property marked [DataMember] is
        /// a field named by the DataMember's Name, and every non-null property marked
        /// [FileDataMemeberAttribte] is a file part of that attribute's Name holding the file at
        /// the path it gives.
        /// </summary>
        public Task<HttpResult> Post(string uri, object data, string authorization)
        {
            var content = new MultipartFormDataContent();
            foreach (PropertyInfo pi in data.GetType().GetProperties())
            {
                // Only string values count. A marked property of any other type, or one that is
                // null, sends no part.
                var value = pi.GetValue(data) as string;
                if (value == null)
                {
                    continue;
                }

                var member = pi.GetCustomAttributes(typeof(DataMemberAttribute), true).FirstOrDefault() as DataMemberAttribute;
                var file = pi.GetCustomAttributes(typeof(FileDataMemeberAttribte), true).FirstOrDefault() as FileDataMemeberAttribte;
                // When a property carries both attributes, it goes as a text field.
                if (member != null)
                {
                    AddPart(content, new StringContent(value, Encoding.UTF8), member.Name ?? pi.Name, null);
                }
                else if (file != null)
                {
                    // A missing or unreadable file throws here, out of Post itself, since only
                    // Send catches exceptions.
                    var fileContent = new ByteArrayContent(File.ReadAllBytes(value));
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    AddPart(content, fileContent, file.Name ?? pi.Name, Path.GetFileName(value));
                }
            }

            return Send(new HttpRequestMessage(HttpMethod.Post, uri) { Content = content }, authorization);
        }

        public Task<HttpResult> PutAsync(string uri, string json, string authorization)
        {
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            return Send(new HttpRequestMessage(HttpMethod.Put, uri) { Content = content }, authorization);
        }

        private static void AddPart(MultipartFormDataContent content, HttpContent part, string name, string fileName)
        {
            // Names are quoted here, since a bare name such as attachments[] is not a valid token.
            var disposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + name + "\"" };
            if (fileName != null)
            {
                disposition.FileName = "\"" + fileName + "\"";
            }
            part.Headers.ContentDisposition = disposition;
            content.Add(part);
        }

        private async Task<HttpResult> Send(HttpRequestMessage request, string authorization)
        {
            request.Headers.TryAddWithoutValidation("Authorization", authorization);
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    var body = await response.Content.ReadAsByteArrayAsync();
                    // An error status still returns the body, so the caller can read the server's
                    // error text.
                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.Warn(string.Format("{0} {1} answered {2}", request.Method, request.RequestUri, (int) response.StatusCode), tag);
                    }
                    // The body is read in full before the response is disposed. The MemoryStream
                    // stays readable afterwards.
                    return new HttpResult { IsSucceeded = response.IsSuccessStatusCode, Content = new MemoryStream(body) };
                }
            }
            catch (Exception e)
            {
                // Any failure, including a timeout or a refused connection, ends here with Content
                // left null.
                Logger.Error(string.Format("{0} {1} failed: {2}", request.Method, request.RequestUri, e), tag);
                return new HttpResult { IsSucceeded = false };
            }
        }
    }
}
