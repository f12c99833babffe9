using System.Collections.Generic;
using Talrora.Net;

/// <summary>
/// Objects placed in the town, as the server's lists last gave them.
/// </summary>
public static class MapObjectPutList
{
	public class Item
	{
		public int templateId;
		/// <summary>The server's status: 1 while still being built.</summary>
		public int state;
		/// <summary>Decoration set on a house; 0 for none and for other objects.</summary>
		public int decorationId;
	}

	static List<Item> items = new List<Item>();

	/// <summary>
	/// Replaces the list with the placed houses, objects, planters and puzzle pieces, and the
	/// decorations with status 1 (status 0 = in stock, not placed).
	/// </summary>
	public static void Set( roc_house_list houses, roc_object_list objects, roc_planter_list planters, roc_puzzle_list puzzles, roc_decoration_list decorations )
	{
		items = new List<Item>();
		foreach( house_info i in houses.roc_house_info ) Add( i.item_template_id, i.status, i.decoration_id );
		foreach( object_info i in objects.roc_object_info ) Add( i.item_template_id, i.status, 0 );
		foreach( planter_info i in planters.roc_planter_info ) Add( i.item_template_id, i.status, 0 );
		foreach( puzzle_info i in puzzles.roc_puzzle_info ) Add( i.item_template_id, i.status, 0 );
		foreach( decoration_info i in decorations.roc_decoration_info ) {
			if( i.status == 1 ) Add( i.item_template_id, 0, 0 );
		}
	}

	static void Add( uint templateId, int state, uint decorationId )
	{
		items.Add( new Item{ templateId = (int)templateId, state = state, decorationId = (int)decorationId } );
	}

	/// <summary>How many of exactly this template are placed.</summary>
	public static int GetItemBuildCount( int templateId )
	{
		return items.FindAll( p => p.templateId == templateId ).Count;
	}

	/// <summary>
	/// Placed items of this template or of its level-up chain (MapObjectInfo); never null.
	/// </summary>
	public static Item[] GetItemsWithIdIncludeLvup( int templateId )
	{
		var ids = new HashSet<int>{ templateId };
		MapObjectInfo.Item[] chain = MapObjectInfo.GetItemIncludeLevelup( templateId );
		if( chain != null ) {
			foreach( MapObjectInfo.Item i in chain ) ids.Add( i.ID );
		}
		return items.FindAll( p => ids.Contains( p.templateId ) ).ToArray();
	}
}
