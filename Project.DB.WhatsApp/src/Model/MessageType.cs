/*
 * Lists message kinds with implicit values, so each number is its position from Document = 0;
 * inserting a member renumbers every later one.
 */
namespace Project.DB.WhatsApp.Model
{
	public enum MessageType
	{
		Document,
		Photo,
		FaceImage,
		Video,
		FaceVideo,
		Contact,
		Contacts,
		Voice,
		Location,
		RealTimeLocation,
		Text,
		System,
		Gif,
		File,
		DeletedForEveryOne,
		Link,
		Vote,
		CircleVideo,
		HoldMessage,
		Image,
		Audio,
		Face,
		VCard,
		VCardPlural,
		Live,
		Media,
		Missed,
		Poll,
		Karaoke,
		URLText,
		Group,
		Unknown,
		Invalid,
		Rehand
	}
}
