/*
 * Numbers message kinds 0 to 6 in order, then Emoji = 15.
 */
namespace Project.DB.WhatsApp.Model
{
	public enum MessageTypeEnum
	{
		Text, 
		Image,
		Video,
		Recording,
		Contact,
		ShareLocation,
		File,
		Emoji = 15
	}
}
