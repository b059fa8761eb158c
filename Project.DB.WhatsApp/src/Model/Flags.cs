namespace Project.DB.WhatsApp.Model
{
	/// <summary>
	/// Values are implicit and count from zero in order, so reordering changes them.
	/// </summary>
	public enum Flags
	{
		FaceImage,
		Contacts,
		Video,
		Normal,
		Doc_S,
		Doc_R,
		// Message flags, combined with |; their bits lie above the values before them.
		LastMessageInChunk = 1 << 3,
		TextPresent = 1 << 4,
		SystemMessage = 1 << 5,
		MissedMessage = 1 << 6,
		DeletedMessage = 1 << 7,
		BlankUserMessage = 1 << 8,
		BlankMyMessage = 1 << 9
	}
}
