/*
 * Submits a support ticket to the Freshdesk tickets API through a single shared instance, then
 * adjusts the ticket it created. Post can first pass the user's text to the translator with the
 * language code "en". When text comes back, Post HTML-encodes it into the description in place of
 * a marker. It then posts the ticket with Basic authentication and parses the response for the new
 * ticket id. With that id it sends two follow-up PUTs, one with caller-supplied JSON and one
 * setting the group. The follow-ups run only after a successful post whose response parses, and
 * the returned flag reports only whether that first post succeeded.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using brataza.ReportIssue.Helper;
using System.Collections.Generic;
using brataza.Translator;
using brataza.Translator.Model;

namespace brataza.ReportIssue.TechSupportServices
{
    class FreshdeskService
    {
        /// <summary>
        /// Source name passed to every Logger call in this class.
        /// </summary>
        private const string tag = "FreshdeskService";

        /// <summary>
        /// Built once, when the class is first used; the constructor is private, so Instance is the
        /// only way in and all callers share one HTTP helper and one translator.
        /// </summary>
        static private FreshdeskService instance = new FreshdeskService();

        private HttpHelper httpHelper;
        private const string domain = "ticketdesk.example";
        private const string APIKey = "YOUR_FRESHDESK_API_KEY";
        /// <summary>
        /// Joined to the domain to form the default tickets endpoint; the update calls append a
        /// ticket id after a slash.
        /// </summary>
        private const string path = "/api/v2/tickets";

        /// <summary>
        /// appSettings FreshdeskUri replaces the tickets address, e.g. to reach a local test server.
        /// </summary>
        private static readonly string freshdeskUri = ConfigurationManager.AppSettings["FreshdeskUri"] ?? "https://" + domain + path;

        private brataza.Translator.ITranslator translator;
        /// <summary>
        /// UpdateGroupId writes these into its JSON without quotes, so they must stay plain digits
        /// for the body to remain valid JSON with a numeric group_id.
        /// </summary>
        public const string techSupportGroupId = "2043000930744";
        public const string desktopFeedbackGroupId = "2043001283544";
        /// <summary>
        /// Keys must match application names exactly; an empty value means the application is its
        /// own category when Application2Catagory resolves it.
        /// </summary>
        static Dictionary<string, string> app2categoryMap = new Dictionary<string, string>()
        {
            { "Ellemex Start", "Ellemex Start / Ellemex Account" },
            { "Ellemex Burning ROM", "Ellemex BurningROM / Ellemex Express" },
            { "Ellemex Express", "Ellemex BurningROM / Ellemex Express" },
            { "Ellemex Video", "" },
            { "Ellemex MediaHome", "" },
            { "Ellemex Recode", "" },
            { "Ellemex ControlCenter", "" },
            { "Ellemex DuplicateManager", "" },
            { "Ellemex Disc2Device", "" },
            { "Ellemex BackItUp", "" },
            { "Ellemex CoverDesigner", "" },
            { "Ellemex WaveEditor", "" },
            { "Ellemex SoundTrax", "" },
            { "Ellemex RescueAgent", "" },
            { "Ellemex BurnRights", "" },
            { "Ellemex Info", "" },
            { "Ellemex KnowHow PLUS", "Ellemex KnowHow or KnowHow Plus" },
            { "Ellemex KnowHow", "Ellemex KnowHow or KnowHow Plus" }
        };

        //--------------------------------------
        public static FreshdeskService Instance
        {
            get
            {
                return FreshdeskService.instance;
            }
        }

        //--------------------------------------
        private FreshdeskService()
        {
            // Both collaborators are created here once, because the singleton constructor runs
            // only once.
            this.httpHelper = HttpHelper.CreateHttpHelper();
            this.translator = brataza.Translator.TranslatorFactory.Create(TranslatorFactory.Supplier.Microsoft);
        }        

        private string UpdateFeedbackInfoByTranslatsion(string description)
        {
            // Any translator exception is logged and becomes a null result, so a failed
            // translation never stops the ticket from being posted.
            try
            {
                // The text goes in as the single item of the request, tagged with the language
                // code "en".
                RawData raw = new RawData();
                RawDataItem rawDataItem = new RawDataItem(description, "en");
                raw.Items.Add(rawDataItem);

                TranslatedData translatedData = this.translator.Translate(raw);
                // Only the first translation of the first result is used; a missing or empty value
                // at any level falls through to the null return.
                if (!Commons.IsNull(translatedData) && translatedData.Count > 0)
                {
                    var singleResult = translatedData.FirstOrDefault();
                    if (!Commons.IsNull(singleResult) && singleResult.Translations.Count > 0)
                    {
                        var _translation = singleResult.Translations.FirstOrDefault();
                        if (!Commons.IsNull(_translation) && !Commons.IsNullOrWhiteSpace(_translation.Text))
                            return _translation.Text;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Translatsion exception: \"{e.Message}\"", tag);
            }

            return null;
        }

        //--------------------------------------
        public async Task<bool> PostData(FreshdeskData postData, string updateJson, bool isFeedback = false)
        {
            // Runs Post on a thread-pool thread; Task.Run unwraps the inner Task<bool>, so callers
            // await the same flag Post returns.
            return await Task.Run(() =>
            {
                return Post(postData, updateJson, isFeedback);
            });
        }

        //--------------------------------------
        public async Task<bool> Post(FreshdeskData postData, string updateJson, bool isFeedback = false)
        {
            // For a ticket, the subject is put on its own line ahead of the message so both are
            // translated together; feedback sends the message alone.
            var translateString = postData.OriginalMessage;
            if(!isFeedback)
            {
                translateString = postData.Subject + "\r\n" + translateString;
            }
            var translatedStr = this.UpdateFeedbackInfoByTranslatsion(translateString);
            // Without a usable translation the description is left untouched, marker included.
            if (!Commons.IsNullOrWhiteSpace(translatedStr))
            {
                if (!isFeedback)
                {
                    // The translated text already begins with the translated subject line, so only
                    // a label is put in front.
                    translatedStr = "Subject: " + translatedStr;
                }

                // HTML-encodes the text and keeps its line breaks and runs of spaces in the HTML
                // description. For example, "a  b\r\nc" becomes "a&nbsp;&nbsp;b<br/>c".
                translatedStr = System.Net.WebUtility.HtmlEncode(translatedStr).Replace("\r\n", "<br/>");
                translatedStr = translatedStr.Replace(" ", "&nbsp;");
                // Every occurrence of the marker is replaced; a description without the marker
                // ends up without the translation.
                postData.Description = postData.Description.Replace("[ELLEMEX_AUTO_TRANSLATED_STRING]", translatedStr);
            }

            // The credentials are the API key as user name and X as password, UTF-8 bytes
            // Base64-encoded; each update method rebuilds the same header.
            string apiKey = APIKey + ":" + "X";
            string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(apiKey));

            HttpResult result = await this.httpHelper.Post(freshdeskUri, postData, authorization);
            if (result.IsSucceeded)
            {
                // The body is read only on success, then logged and parsed for the new ticket's
                // id.
                string responseStr = await new StreamReader(result.Content, System.Text.Encoding.UTF8).ReadToEndAsync();
                Logger.Debug(responseStr, tag);

                FreshdeskData freshdeskData = this.FormJson(responseStr);
                if (freshdeskData != null)
                {
                    var requestId = freshdeskData.Id;
                    // Tags are set before the group, and neither result is checked, so Post can
                    // return true even when a follow-up PUT fails.
                    await UpdateTags(requestId, updateJson);
                    await UpdateGroupId(requestId, isFeedback);
                }
            }

            return result.IsSucceeded;
        }


        //--------------------------------------
        public async Task<bool> UpdateTags(string requestId, string updateJson)
        {
            // A null or empty id means the creation response carried no id, so no PUT is sent and
            // the method returns false.
            if(!string.IsNullOrEmpty(requestId))
            {
                string apiKey = APIKey + ":" + "X";
                string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(apiKey));
                // Each update targets the ticket's own address; for example, ticket 123 becomes
                // freshdeskUri followed by "/123".
                string uri = string.Format("{0}/{1}", freshdeskUri, requestId);

                // updateJson is sent exactly as given, so the caller supplies the whole JSON body.
                HttpResult result = await this.httpHelper.PutAsync(uri, updateJson, authorization);
                if (result.IsSucceeded)
                {
                    string responseStr = await new StreamReader(result.Content, System.Text.Encoding.UTF8).ReadToEndAsync();
                    Logger.Debug(responseStr, tag);
                }

                return result.IsSucceeded;
            }
            return false;
        }

        //--------------------------------------
        public async Task<bool> UpdateGroupId(string requestId, bool isFeedback)
        {
            string apiKey = APIKey + ":" + "X";
            string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(apiKey));
            string uri = string.Format("{0}/{1}", freshdeskUri, requestId);
            var groupId = techSupportGroupId;
            if (isFeedback)
                groupId = desktopFeedbackGroupId;
            // For feedback the body becomes {"group_id":<desktopFeedbackGroupId>}; for anything
            // else it uses techSupportGroupId.
            string json = "{\"group_id\":" + groupId + "}";

            HttpResult result = await this.httpHelper.PutAsync(uri, json, authorization);
            if (result.IsSucceeded)
            {
                string responseStr = await new StreamReader(result.Content, System.Text.Encoding.UTF8).ReadToEndAsync();
                Logger.Debug(responseStr, tag);
            }
            return result.IsSucceeded;
        }

        //--------------------------------------
        public FreshdeskData FormJson(string json)
        {
            try
            {
                // Any parse failure yields null instead of an exception, and Post then skips the
                // follow-up updates.
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FreshdeskData));

                //convert the json string to a stream
                using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
                {
                    // The string is given to the serializer as UTF-16 bytes from a memory stream.
                    return (FreshdeskData)ser.ReadObject(ms);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Examples: "Ellemex Express" becomes "Ellemex BurningROM / Ellemex Express", "Ellemex
        /// Video" stays "Ellemex Video", and an unlisted name becomes "Others". Matching is exact
        /// and case-sensitive, and a null name throws.
        /// </summary>
        public static string Application2Catagory(string application)
        {
            string catagory;
            if(!app2categoryMap.TryGetValue(application, out catagory))
            {
                catagory = "Others";
            }
            else
            {
                if(catagory.Length == 0)
                {
                    catagory = application;
                }
            }

            return catagory;
        }
    }
}
