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
		Doc_R
	}
}
