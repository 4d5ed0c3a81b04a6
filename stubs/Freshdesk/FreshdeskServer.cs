// Small working replacement of the Freshdesk ticket API (v2) for tests, on a loopback HttpListener:
//   POST /api/v2/tickets       multipart/form-data; Basic auth required (401); email, subject,
//                              description, status and priority required (400); stores the ticket
//                              with a new id and answers 201 with the ticket as JSON.
//   PUT  /api/v2/tickets/{id}  JSON; sets "tags" and/or "group_id"; 404 for an unknown id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Freshdesk.Stub
{
    public class Attachment
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }

    public class Ticket
    {
        public long Id { get; set; }
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        public List<Attachment> Attachments { get; } = new List<Attachment>();
        public List<string> Tags { get; set; } = new List<string>();
        public string GroupId { get; set; }
    }

    public sealed class FreshdeskServer : IDisposable
    {
        private const string ticketsPath = "/api/v2/tickets";
        private static readonly string[] requiredFields = { "email", "subject", "description", "status", "priority" };

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Ticket> tickets = new List<Ticket>();
        private readonly List<string> requests = new List<string>();
        private readonly Thread thread;

        /// <param name="prefix">e.g. http://127.0.0.1:18765/</param>
        public FreshdeskServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Every request the server answered, as "METHOD path status".
        /// </summary>
        public List<string> Requests
        {
            get { lock (tickets) { return requests.ToList(); } }
        }

        public List<Ticket> Tickets
        {
            get { lock (tickets) { return tickets.ToList(); } }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                int status;
                JObject answer = null;
                try
                {
                    status = Handle(context.Request, out answer);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = new JObject { ["description"] = e.Message };
                }

                lock (tickets)
                {
                    requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + status);
                }
                byte[] body = Encoding.UTF8.GetBytes((answer ?? new JObject()).ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private int Handle(HttpListenerRequest request, out JObject answer)
        {
            answer = null;
            if (!IsAuthorized(request.Headers["Authorization"]))
            {
                return 401;
            }

            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "POST" && path == ticketsPath)
            {
                return Create(request, out answer);
            }

            if (request.HttpMethod == "PUT" && path.StartsWith(ticketsPath + "/"))
            {
                return Update(path.Substring(ticketsPath.Length + 1), request, out answer);
            }

            return 404;
        }

        /// <summary>
        /// Any Basic credentials pass here as long as the decoded text has a colon after its first
        /// character; the real Freshdesk API checks the API key and answers 401 for a wrong one.
        /// </summary>
        private static bool IsAuthorized(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return false;
            }

            try
            {
                string user = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
                return user.IndexOf(':') > 0;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private int Create(HttpListenerRequest request, out JObject answer)
        {
            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            var ticket = new Ticket();
            foreach (HttpContent part in content.ReadAsMultipartAsync().Result.Contents)
            {
                ContentDispositionHeaderValue disposition = part.Headers.ContentDisposition;
                string name = disposition.Name.Trim('"');
                if (disposition.FileName != null)
                {
                    ticket.Attachments.Add(new Attachment { FileName = disposition.FileName.Trim('"'), Content = part.ReadAsByteArrayAsync().Result });
                }
                else
                {
                    ticket.Fields[name] = part.ReadAsStringAsync().Result;
                }
            }

            string[] missing = requiredFields.Where(field => string.IsNullOrEmpty(ticket.Fields.ContainsKey(field) ? ticket.Fields[field] : null)).ToArray();
            if (missing.Any())
            {
                answer = new JObject { ["description"] = "Validation failed", ["errors"] = new JArray(missing) };
                return 400;
            }

            lock (tickets)
            {
                ticket.Id = tickets.Count + 1;
                tickets.Add(ticket);
            }
            answer = ToJson(ticket);
            return 201;
        }

        /// <summary>
        /// Only tags and group_id are applied and nothing in the body is validated, while the real
        /// Freshdesk ticket update also changes other fields such as status and priority.
        /// </summary>
        private int Update(string id, HttpListenerRequest request, out JObject answer)
        {
            answer = null;
            Ticket ticket;
            lock (tickets)
            {
                ticket = tickets.FirstOrDefault(t => t.Id.ToString() == id);
            }
            if (ticket == null)
            {
                return 404;
            }

            JObject update;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                update = JObject.Parse(reader.ReadToEnd());
            }
            if (update["tags"] != null)
            {
                ticket.Tags = update["tags"].Values<string>().ToList();
            }
            if (update["group_id"] != null)
            {
                ticket.GroupId = update["group_id"].ToString();
            }
            answer = ToJson(ticket);
            return 200;
        }

        /// <summary>
        /// The answer echoes the posted form names as flat keys with string values, such as
        /// custom_fields[category], whereas the real Freshdesk API answers with a nested
        /// custom_fields object and typed values.
        /// </summary>
        private static JObject ToJson(Ticket ticket)
        {
            var json = new JObject
            {
                ["id"] = ticket.Id,
                ["group_id"] = ticket.GroupId == null ? null : (JToken) long.Parse(ticket.GroupId),
                ["tags"] = new JArray(ticket.Tags),
                ["attachments"] = new JArray(ticket.Attachments.Select(a => new JObject { ["name"] = a.FileName, ["size"] = a.Content.Length }))
            };
            foreach (var field in ticket.Fields)
            {
                json[field.Key] = field.Value;
            }
            return json;
        }
    }
}
