/// <summary>
/// Placement mode's item: the template MainMenuController.GoPutMenu(null) places.
/// </summary>
public static class PutMenuController
{
	public static int PutItemID { private set; get; }

	public static void SetPutItemID( int itemID )
	{
		PutItemID = itemID;
	}
}
