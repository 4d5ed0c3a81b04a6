using System.Runtime.Serialization;
using brataza.ReportIssue.Helper;

namespace brataza.ReportIssue.TechSupportServices
{
    /// <summary>
    /// One help-desk ticket. The DataMember names are the Freshdesk field names, used both for the
    /// multipart post and for reading the JSON answer. The attachments hold file paths.
    /// </summary>
    [DataContract]
    public class FreshdeskData
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "subject")]
        public string Subject { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "group_id")]
        public string GroupId { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "priority")]
        public string Priority { get; set; }

        [DataMember(Name = "cc_emails[]")]
        public string ccEmails { get; set; }

        [DataMember(Name = "custom_fields[category]")]
        public string Category { get; set; }

        /// <summary>
        /// The message as the user typed it, sent to the translator only.
        /// </summary>
        public string OriginalMessage { get; set; }

        [FileDataMemeberAttribte(Name = "attachments[]")]
        public string Attachment0 { get; set; }

        [FileDataMemeberAttribte(Name = "attachments[]")]
        public string Attachment1 { get; set; }

        public void ClearExceptNameAndEmail()
        {
            Id = null;
            Subject = null;
            Description = null;
            GroupId = null;
            Status = null;
            Priority = null;
            ccEmails = null;
            Category = null;
            OriginalMessage = null;
            Attachment0 = null;
            Attachment1 = null;
        }
    }
}
