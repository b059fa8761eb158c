using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// A chat as the WhatsApp HTML export's page reads it (its REPLACE_DATA): the member names are
    /// the page's JSON keys.
    /// </summary>
    [DataContract]
    public class WhatsAppChatModel
    {
        [DataMember] public List<WhatsAppMessageModel> chat_list;
        [DataMember] public string chat_name;
        [DataMember] public string chat_icon;
    }

    [DataContract]
    public class WhatsAppMessageModel
    {
        [DataMember] public string type;
        [DataMember] public bool warning;
        [DataMember] public string text;
        [DataMember] public bool fromMe;
        [DataMember] public string time;
        [DataMember] public string url;
        [DataMember] public double latitude;
        [DataMember] public double longtitude;
        [DataMember] public int videoWidth;
        [DataMember] public int videoHeight;
        [DataMember] public string videoThumbnailPath;
        [DataMember] public string contactName;
        [DataMember] public string contactNumber;
        [DataMember] public string docName;
        [DataMember] public string docSize;
        [DataMember] public string docType;
        [DataMember] public string title;
        [DataMember] public int totalCount;
        [DataMember] public string countText;
        [DataMember] public string countTexts;
        [DataMember] public List<WhatsAppVoteSub> subs;
    }

    [DataContract]
    public class WhatsAppVoteSub
    {
        [DataMember] public string title;
        [DataMember] public int count;
    }
}
