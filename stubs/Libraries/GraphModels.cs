// Stand-in for the Microsoft Graph client library of the 1.x-3.x API (not served here): the
// message types that EMailData and GraphManager use, serialized as Graph's JSON.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.Graph
{
    public enum BodyType { Text, Html }

    public enum AttachmentType { File }

    public class EmailAddress
    {
        public string Address { get; set; }
        public string Name { get; set; }
    }

    public class Recipient
    {
        public EmailAddress EmailAddress { get; set; }
    }

    public class ItemBody
    {
        public string Content { get; set; }
        public BodyType? ContentType { get; set; }
    }

    public class FileAttachment
    {
        [JsonProperty("@odata.type")]
        public string ODataType { get; set; }
        public string Name { get; set; }
        public byte[] ContentBytes { get; set; }
        public string ContentType { get; set; }
        public int? Size { get; set; }
    }

    public class SingleValueLegacyExtendedProperty
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Attachments here is a plain list of FileAttachment, unlike the Graph library, where the page
    /// holds Attachment items and FileAttachment derives from Attachment.
    /// </summary>
    public class MessageAttachmentsCollectionPage : List<FileAttachment> { }

    public class MessageSingleValueExtendedPropertiesCollectionPage : List<SingleValueLegacyExtendedProperty> { }

    public class Message
    {
        public string Id { get; set; }
        public string Subject { get; set; }
        public ItemBody Body { get; set; }
        public Recipient From { get; set; }
        public IEnumerable<Recipient> ToRecipients { get; set; }
        public IEnumerable<Recipient> CcRecipients { get; set; }
        public IEnumerable<Recipient> BccRecipients { get; set; }
        public MessageAttachmentsCollectionPage Attachments { get; set; }
        public MessageSingleValueExtendedPropertiesCollectionPage SingleValueExtendedProperties { get; set; }
    }

    public class AttachmentItem
    {
        public AttachmentType? AttachmentType { get; set; }
        public string Name { get; set; }
        public long? Size { get; set; }
        public string ContentType { get; set; }
    }

    public class UploadSession
    {
        public string UploadUrl { get; set; }
    }
}
