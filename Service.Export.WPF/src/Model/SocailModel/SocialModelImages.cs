using System.IO;
using System.Windows.Media;
using Resource.Utilities;
using Utilities.WPF.Photo;

namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// The pictures of the chat models, which need WPF: the models themselves stay free of it and
    /// keep the bytes.
    /// </summary>
    public static class SocialModelImages
    {
        extension(SocialChatModel chat)
        {
            /// <summary>
            /// The chat's picture, null when it has none.
            /// </summary>
            public ImageSource IconImage
            {
                get { return ImageHelper.GetBitMapSource(chat.IconBytes, 48); }
            }
        }

        extension(SocialMsgModel msg)
        {
            /// <summary>
            /// The icon of the message's file, by its extension ("SVG_WhatsAppMessage_File_Unknown"
            /// for a kind without its own icon).
            /// </summary>
            public ImageSource MsgImage
            {
                get
                {
                    string kind;
                    switch (Path.GetExtension(msg.Media?.MediaName ?? "").ToLowerInvariant())
                    {
                        case ".pdf":
                            kind = "Pdf";
                            break;
                        case ".doc":
                        case ".docx":
                            kind = "Word";
                            break;
                        case ".xls":
                        case ".xlsx":
                            kind = "Excel";
                            break;
                        case ".ppt":
                        case ".pptx":
                            kind = "PPT";
                            break;
                        case ".txt":
                            kind = "Txt";
                            break;
                        default:
                            kind = "Unknown";
                            break;
                    }
                    return ResourceManager.GetImageSourceValue("SVG_WhatsAppMessage_File_" + kind);
                }
            }
        }
    }
}
