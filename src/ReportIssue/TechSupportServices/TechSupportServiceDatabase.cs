/*
 * Holds the fixed lookup data and default field values for filling in an ASP.NET Web Forms support
 * page by posting it back. Item pairs a name with the id that goes into a field. FormData has one
 * property per posted field, each named exactly like the form's input. TechSupportServiceDatabase
 * keeps one shared FormData. GetFormDataForQuery copies that object's view-state fields into a
 * fresh FormData for a question-dropdown postback, while GetFormDataForCommit returns the shared
 * object itself. When Products is set, GetProductId4TechSupport searches it for a product id by
 * exact name and falls back to the first product.
 */
using System.Net.Http;
using brataza.ReportIssue.Helper;
using System.Linq;

namespace brataza.ReportIssue.TechSupportServices
{
    /// <summary>
    /// Name is the readable side of a pair and Id the value that is posted; both are null until
    /// set.
    /// </summary>
    class Item
    {
        private string name;
        private string id;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
    }

    /// <summary>
    /// Property names equal the posted field names, so renaming one changes which field the page
    /// receives; the starting values come from CreateFormData.
    /// </summary>
    class FormData
    {
        /// <summary>
        /// In Web Forms, __EVENTTARGET names the control that raised the postback, and __VIEWSTATE,
        /// __VIEWSTATEGENERATOR and __EVENTVALIDATION carry state issued by the page, which must
        /// come back unchanged for the page to accept the post.
        /// </summary>
        public string __EVENTTARGET  { get; set; }
        public string __EVENTARGUMENT  { get; set; }
        public string __LASTFOCUS  { get; set; }
        public string __VIEWSTATE  { get; set; }
        public string __VIEWSTATEGENERATOR  { get; set; }
        public string __EVENTVALIDATION  { get; set; }
        public string alowadd  { get; set; }
        public string lbl_maxfileerror  { get; set; }
        public string lbl_maxsizeerror  { get; set; }
        public string lbl_filetypeerror  { get; set; }
        /// <summary>
        /// Contact fields; the e-mail address and its confirmation are separate inputs.
        /// </summary>
        public string txtfname  { get; set; }
        public string txtlname  { get; set; }
        public string txtPhone  { get; set; }
        public string txtemail  { get; set; }
        public string txtconfemail  { get; set; }
        public string chk_newsletter1  { get; set; }
        /// <summary>
        /// Dropdown fields take an Item's Id rather than its Name, as GetFormDataForQuery does with
        /// Question[1].Id.
        /// </summary>
        public string ddl_country  { get; set; }
        public string ddl_product  { get; set; }
        public string ddl_question  { get; set; }
        public string ddl_inquiry  { get; set; }
        public string ddl_operatingsystem  { get; set; }
        public string txtsno  { get; set; }
        public string txtdesc  { get; set; }
        /// <summary>
        /// CreateFormData sets this to "Send", and the commit path keeps that value.
        /// </summary>
        public string btn_Send { get; set; }
    }

    sealed class TechSupportServiceDatabase
    {
        /// <summary>
        /// Names of the hidden Web Forms state fields, matching the FormData properties of the same
        /// names.
        /// </summary>
        public const string viewState = "__VIEWSTATE";
        public const string viewStateGeneratorId = "__VIEWSTATEGENERATOR";
        public const string eventValidationId = "__EVENTVALIDATION";

        /// <summary>
        /// Shared by every caller and built once with default values. Its three state fields start
        /// empty, and GetFormDataForQuery copies whatever they hold at the time of the call.
        /// </summary>
        public static FormData FormDataTechinalProblem = CreateFormData();
        /// <summary>
        /// Pairs country names with three-letter codes, for example "Germany" with DEU.
        /// </summary>
        public static Item[] Countries = new Item[]
        {
            new Item {Name = "Algeria", Id = "DZA"},
            new Item {Name = "Argentina", Id = "ARG"},
            new Item {Name = "Australia", Id = "AUS"},
            new Item {Name = "Austria", Id = "AUT"},
            new Item {Name = "Belgium", Id = "BEL"},
            new Item {Name = "Brazil", Id = "BRA"},
            new Item {Name = "Canada", Id = "CAN"},
            new Item {Name = "Chile", Id = "CHL"},
            new Item {Name = "China", Id = "CHN"},
            new Item {Name = "Colombia", Id = "COL"},
            new Item {Name = "Costa Rica", Id = "CRI"},
            new Item {Name = "Croatia", Id = "HRV"},
            new Item {Name = "Czech", Id = "CZE"},
            new Item {Name = "Denmark", Id = "DNK"},
            new Item {Name = "Egypt", Id = "EGY"},
            new Item {Name = "Finland", Id = "FIN"},
            new Item {Name = "France", Id = "FRA"},
            new Item {Name = "Germany", Id = "DEU"},
            new Item {Name = "United Kingdom", Id = "GBR"},
            new Item {Name = "Greece", Id = "GRC"},
            new Item {Name = "Hong Kong", Id = "HKG"},
            new Item {Name = "Hungary", Id = "HUN"},
            new Item {Name = "India", Id = "IND"},
            new Item {Name = "Indonesia", Id = "IDN"},
            new Item {Name = "Ireland", Id = "IRL"},
            new Item {Name = "Israel", Id = "ISR"},
            new Item {Name = "Italy", Id = "ITA"},
            new Item {Name = "Japan", Id = "JPN"},
            new Item {Name = "Luxembourg", Id = "LUX"},
            new Item {Name = "Malaysia", Id = "MYS"},
            new Item {Name = "Mexico", Id = "MEX"},
            new Item {Name = "Morocco", Id = "MAR"},
            new Item {Name = "Netherlands", Id = "NLD"},
            new Item {Name = "New Zealand", Id = "NZL"},
            new Item {Name = "Nigeria", Id = "NGA"},
            new Item {Name = "Norway", Id = "NOR"},
            new Item {Name = "Peru", Id = "PER"},
            new Item {Name = "Poland", Id = "POL"},
            new Item {Name = "Portugal", Id = "PRT"},
            new Item {Name = "Puerto Rico", Id = "PRI"},
            new Item {Name = "Romania", Id = "ROM"},
            new Item {Name = "Russian", Id = "RUS"},
            new Item {Name = "Saudi Arabia", Id = "SAU"},
            new Item {Name = "Singapore", Id = "SGP"},
            new Item {Name = "Slovakia", Id = "SVK"},
            new Item {Name = "South Africa", Id = "ZAF"},
            new Item {Name = "Korea", Id = "KOR"},
            new Item {Name = "Spain", Id = "ESP"},
            new Item {Name = "Sweden", Id = "SWE"},
            new Item {Name = "Switzerland", Id = "CHE"},
            new Item {Name = "Taiwan", Id = "TWN"},
            new Item {Name = "Thailand", Id = "THA"},
            new Item {Name = "Turkey", Id = "TUR"},
            new Item {Name = "United Arab Emirates", Id = "ARE"},
            new Item {Name = "United States", Id = "USA"},
            new Item {Name = "Venezuela", Id = "VEN"}
        };

        /// <summary>
        /// GetFormDataForQuery relies on index 1 being the technical-problem entry, so reordering
        /// this array changes which question it posts.
        /// </summary>
        public static Item[] Question = new Item[]
        {
            new Item {Name = "Product Usage", Id = "PRODUSAGE"},
            new Item {Name = "Technical problem", Id = "TECHPROBLEM"}
        };

        /// <summary>
        /// Null until assigned; while it is null or empty, GetProductId4TechSupport returns null.
        /// </summary>
        public static Item[] Products;

        /// <summary>
        /// Inquiry choices for product-usage questions, kept separate from the technical-problem
        /// list below; only the Id is posted.
        /// </summary>
        public static Item[] ProductUsageInquiry = new Item[]
        {
            new Item {Name = "Compatibility", Id = "1328FC7554CE47A6BFCB46410E37508F"},
            new Item {Name = "How to install", Id = "107042371B9040FE8589A64D6501ACBD"},
            new Item {Name = "Need to explain step-by-step", Id = "F50354EF1F694208ABBBD43F5D0EF10A"},
            new Item {Name = "Product does not work as expected", Id = "74416A5183AB447A87493900AD979CFA"}
        };

        /// <summary>
        /// Inquiry choices for technical problems; as with the list above, the Name is readable
        /// text and the Id is the posted value.
        /// </summary>
        public static Item[] TechSupportInquiry = new Item[]
        {
            new Item {Name = "Application crashs", Id = "9645B526132642EE98455BF0863D9823"},
            new Item {Name = "Audio/Video track out of sync", Id = "F6317AFD68D04EDC84EE8776C7433B22"},
            new Item {Name = "Burn process fails", Id = "D82B55FC4BC1414C9495ADA24E1EC283"},
            new Item {Name = "File format not supported", Id = "045B3E1897D94483896D3982E0CB70C4"},
            new Item {Name = "Installation problem", Id = "654FCC308C804CC38BAE712EFD49950B"},
            new Item {Name = "Other", Id = "7A705056EE044082B8C0A849A1AF4D2B"},
            new Item {Name = "Playback of burned discs does not work", Id = "C10E47B872004E3CB474DB806A295682"},
            new Item {Name = "Problem with audio file", Id = "C808116BED0444538EFD97C90AAD208F"},
            new Item {Name = "Problem with backup", Id = "450039328E0D48C8B4B91510F062FB7B"},
            new Item {Name = "Problem with capturing", Id = "708B6C59EE934467866246172D1D5BEE"},
            new Item {Name = "Problem with video file", Id = "02CF85ADA29542F396013618F11AC039"},
            new Item {Name = "Video encoding fails", Id = "0CE79658591C48DB94137ED5A9533DE5"}
        };

        /// <summary>
        /// Name is a readable label and Id its underscore form; for example, "Windows 10 - 64bit"
        /// pairs with "Windows_10-64bit".
        /// </summary>
        public static Item[] OSs = new Item[]
        {
            new Item {Name = "Windows 10 - 32bit", Id = "Windows_10-32bit"},
            new Item {Name = "Windows 10 - 64bit", Id = "Windows_10-64bit"},
            new Item {Name = "Windows 7 - 32bit", Id = "Windows_7-32bit"},
            new Item {Name = "Windows 7 - 64bit", Id = "Windows_7-64bit"},
            new Item {Name = "Windows 8 - 64bit", Id = "Windows_8-64bit"},
            new Item {Name = "Windows 8 - 32bit", Id = "Windows_8-32bit"}
        };

        /// <summary>
        /// Maps a lower-case culture name to a language code, and several cultures share one code:
        /// "da" and "ko" both give ENG, while "de-de" gives GER and "zh-tw" gives CHT.
        /// </summary>
        public static Item[] Langs = new Item[]
        {
            new Item {Name = "cs", Id = "ENG"},
            new Item {Name = "da", Id = "ENG"},
            new Item {Name = "de-de", Id = "GER"},
            new Item {Name = "el", Id = "ENG"},
            new Item {Name = "en-us", Id = "ENG"},
            new Item {Name = "es-es", Id = "SPA"},
            new Item {Name = "fi", Id = "ENG"},
            new Item {Name = "fr-fr", Id = "FRE"},
            new Item {Name = "hu", Id = "ENG"},
            new Item {Name = "it-it", Id = "ITA"},
            new Item {Name = "ja", Id = "JPN"},
            new Item {Name = "ko", Id = "ENG"},
            new Item {Name = "nl", Id = "ENG"},
            new Item {Name = "nb", Id = "ENG"},
            new Item {Name = "pl", Id = "ENG"},
            new Item {Name = "pt-br", Id = "POR"},
            new Item {Name = "pt-pt", Id = "ENG"},
            new Item {Name = "ru", Id = "ENG"},
            new Item {Name = "zh-cn", Id = "CHS"},
            new Item {Name = "zh-tw", Id = "CHT"}
        };

        /// <summary>
        /// Builds a postback that acts like a change of the question dropdown to "Technical
        /// problem". __EVENTTARGET names that dropdown so the page handles it as a change of that
        /// control. Each call starts from a fresh FormData, so only the copied state, the question
        /// and the Send button, which a dropdown change does not post, differ from the defaults.
        /// </summary>
        public static FormData GetFormDataForQuery()
        {
            // Starting from fresh defaults keeps values set on the shared object, other than the
            // three copied state fields, out of the query.
            FormData formData = CreateFormData();
            formData.__VIEWSTATE = FormDataTechinalProblem.__VIEWSTATE;
            formData.__VIEWSTATEGENERATOR = FormDataTechinalProblem.__VIEWSTATEGENERATOR;
            formData.__EVENTVALIDATION = FormDataTechinalProblem.__EVENTVALIDATION;
            formData.__EVENTTARGET = "ddl_question";
            // Index 1 is the "Technical problem" entry, so this posts TECHPROBLEM.
            formData.ddl_question = Question[1].Id;
            formData.btn_Send = null;

            return formData;
        }

        public static FormData GetFormDataForCommit()
        {
            // Returns the shared object itself, not a copy, so a caller's changes are seen by
            // every later commit, and changes to its state fields also by later
            // GetFormDataForQuery calls.
            return FormDataTechinalProblem;
        }

        //--------------------------------------
        public static string GetProductId4TechSupport(string productName)
        {	
            // Read once into a local so the checks and the lookup below all use the same array,
            // even if Products is reassigned in the meantime.
            var products = Products;
            if(products == null || !products.Any())
            {
                return null;
            }

            // The match on Name is exact and case-sensitive. An unknown or null name falls back to
            // the first product; for example, with products A and B, the name "C" gives A's Id.
            var item = products.FirstOrDefault(p => p.Name == productName);
            if(item == null)
            {
                item = products.First();
            }

            return item?.Id;
        }

        //--------------------------------------
        private static FormData CreateFormData()
        {
            // Each call returns a new object with every field non-null: text boxes and state
            // fields empty, each dropdown "0", the newsletter box "Yes", the three error labels
            // their message text, and btn_Send "Send". Callers can therefore change the result
            // without touching FormDataTechinalProblem.
            return new FormData
            {
                __EVENTTARGET = "",
                __EVENTARGUMENT = "",
                __LASTFOCUS = "",
                __VIEWSTATE = "",
                __VIEWSTATEGENERATOR = "",
                __EVENTVALIDATION = "",
                alowadd = "",
                lbl_maxfileerror = "is not allowed. Maximum allowed files are:",
                lbl_maxsizeerror = "is not allowed. Allowed Max size:",
                lbl_filetypeerror = "is not allowed. Allowed extensions:",
                txtfname = "",
                txtlname = "",
                txtPhone = "",
                txtemail = "",
                txtconfemail = "",
                chk_newsletter1 = "Yes",
                txtsno = "",
                btn_Send = "Send",
                ddl_country = "0",
                ddl_product = "0",
                ddl_question = "0",
                ddl_inquiry = "0",
                ddl_operatingsystem = "0",
                txtdesc = ""
            };
        }
    }
}
