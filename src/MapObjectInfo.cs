/*
 * Holds a single in-memory catalog of placeable map objects. The catalog is built from server
 * master lists and then queried by ID, by type or along upgrade chains. Init must run first: it
 * creates the shared list, and every Add*List and lookup method reads or appends to that list.
 * Each Add*List call converts one kind of server record into Item objects tagged with the matching
 * Type, and appends them without replacing anything already loaded. Item decodes its packed
 * map_type digits into placement properties, and its next_item_template_id links one level of an
 * object to the next.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using Talrora;
using MeldavelMC.Unity;

/// <summary>
/// マップ設置物情報
/// </summary>
public static class MapObjectInfo
{
	/// <summary>
	/// 設置物情報クラス
	/// </summary>
	public class Item
	{
		/// <summary>
		/// タイプ
		/// </summary>
		public Type Type;
		
		/// <summary>
		/// ID
		/// </summary>
		public int ID;
		
		/// <summary>
		/// 名前
		/// </summary>
		public string Name;
		
		/// <summary>
		/// 情報
		/// </summary>
		public string Info;
		
		/// <summary>
		/// グリッドの横幅
		/// </summary>
		public int GridWidth;
		
		/// <summary>
		/// グリッドの高さ
		/// </summary>
		public int GridHeight;
		
		/// <summary>
		/// 解放ランク
		/// </summary>
		public int UnlockRank;

		/// <summary>
		/// 購買コイン
		/// </summary>
		public int CoinPrice;

		/// <summary>
		/// 購買ジェム
		/// </summary>
		public int PayPrice;
		
		/// <summary>
		/// 建築速度
		/// </summary>
		public int BuildTime;
		
		/// <summary>
		/// 建築経験値
		/// </summary>
		public int BuildXP;
		
		/// <summary>
		/// 設置可能数
		/// </summary>
		public int BuildCount;
		
		/// <summary>
		/// ID of the item this one upgrades into. GetItemIncludeLevelup follows it forward, and
		/// GetPrevItem searches for it to walk backward; a chain ends wherever GetItemFromID finds
		/// no item with that ID.
		/// </summary>
		public int next_item_template_id;
		
		/// <summary>
		/// The loaders fill this from the same source value as BuildCount, so the two always hold
		/// the same number.
		/// </summary>
		public int set_max;
		
		public int way_type;
		
		/// <summary>
		/// Packed decimal digits read by the properties below: the ones digit picks building, plain
		/// or road, the tens digit marks concatenation, and the hundreds digit is the PutablePlace.
		/// </summary>
		public int map_type;
		
		public int sell_flag;
		
		public int back_flag;
		
		public int pretty_type;
		
		public int pretty_value;
		
		public int get_time;
		
		public int get_now_payment;
		
		public int end_payment;
		
		public int get_money;
		
		public int get_exp;
		
		/// <summary>
		/// Only AddHouseList and AddDecorationList set this; items of other types keep 0.
		/// </summary>
		public int character_id;

		/// <summary>
		/// Only AddPlanterList sets boostType and boostValue; items of other types keep 0.
		/// </summary>
		public int boostType;

		public int boostValue;

		public string File
		{
			// Formats the ID as eight uppercase hex digits, zero padded. For example, ID 255 gives
			// "000000FF", and a negative ID such as -1 gives its two's-complement form "FFFFFFFF".
			get { return string.Format("{0:X8}", ID); }
		}
		
		public bool IsConcatenation
		{
			// Tens digit of map_type. For example, map_type 112 gives (112 / 10) % 10 = 1, so the
			// result is true.
			get { return ((map_type / 10) % 10 == 1); }
		}
		
		public bool IsBuilding
		{
			// Ones digit 0. Decoration items never have map_type set, so it stays 0 and this
			// property reports true for them.
			get { return (map_type % 10 == 0); }
		}

		public bool IsPlain
		{
			get { return (map_type % 10 == 1); }
		}

		public bool IsRoad
		{
			get { return (map_type % 10 == 2); }
		}

		public PutablePlace Place
		{
			// Hundreds digit cast straight to the enum. For example, 112 / 100 % 10 = 1 gives
			// Water. The cast does not check its input, so digits 3 to 9 yield unnamed enum
			// values.
			get { return (PutablePlace)(map_type / 100 % 10); }
		}
		
		public Item Copy()
		{
			// Builds a new Item and copies every field across. Later field assignments on the copy
			// do not affect the original catalog entry returned by the lookup methods.
			return new Item
			{
				Type = Type,
				ID = ID,
				Name = Name,
				Info = Info,
				GridWidth = GridWidth,
				GridHeight = GridHeight,
				UnlockRank = UnlockRank,
				CoinPrice = CoinPrice,
				PayPrice = PayPrice,
				BuildTime = BuildTime,
				BuildXP = BuildXP,
				BuildCount = BuildCount,
				next_item_template_id = next_item_template_id,
				set_max = set_max,
				way_type = way_type,
				map_type = map_type,
				sell_flag = sell_flag,
				back_flag = back_flag,
				pretty_type = pretty_type,
				pretty_value = pretty_value,
				get_time = get_time,
				get_now_payment = get_now_payment,
				end_payment = end_payment,
				get_money = get_money,
				get_exp = get_exp,
				character_id = character_id,
				boostType = boostType,
				boostValue = boostValue
			};
		}
		
	}
	
	/// <summary>
	/// Set by whichever Add*List method created the item; GetItemWithType filters on it, and
	/// GetItemIncludeLevelup only follows chains for Shop and House.
	/// </summary>
	public enum Type
	{
		Shop,
		House,
		Object,
		Puzzle,
		Planter,
		Decoration
	};
	
	/// <summary>
	/// Values are taken from the hundreds digit of map_type, so their order must stay in step with
	/// that numbering.
	/// </summary>
	public enum PutablePlace
	{
		Ground,		//陸地
		Water,		//海
		GroundAndWater,//陸地+海
	};
	
	/// <summary>
	/// The shared catalog, in the order the Add*List calls appended to it. It is null until Init
	/// runs, so any Add or lookup before Init throws a NullReferenceException.
	/// </summary>
	static List<Item> items;

	/// <summary>
	/// 初期化
	/// </summary>
	public static void Init()
	{
		// Replaces the list, which discards every item loaded earlier.
		items = new List<Item>();
	}
	
	/// <summary>
	/// ショップ一覧を追加する
	/// </summary>
	/// <param name="list">ショップ一覧</param>
	public static void AddShopList(Talrora.Net.tm_shop_info list)
	{
		
		// Each record becomes one new Item, and duplicate IDs are not checked. Because
		// GetItemFromID returns the first match, an earlier entry with the same ID hides a later
		// one.
		for (int i = 0; i < list.items.Length; ++i)
		{
			Talrora.Net.tm_shop_info_list li = list.items[i];
            Item it = new Item();
            it.Type = Type.Shop;
            it.ID = li.item_template_id;
            // No display text comes from the record, so Name and Info both fall back to the ID
            // written as a decimal string.
            it.Name = li.item_template_id.ToString();
            it.Info = li.item_template_id.ToString();
			int format = li.area_type;
            // area_type packs the footprint into two nibbles: bits 4 to 7 give the width and bits
            // 0 to 3 the height. For example, area_type 0x23 gives width 2 and height 3, and each
            // side is limited to 0 to 15.
            it.GridWidth = (format >> (4*1)) & 0xF;
            it.GridHeight = (format >> (4*0)) & 0xF;
            // Every loader sets the unlock rank to 0 regardless of the record.
            it.UnlockRank = 0;
            it.CoinPrice = li.price;
            it.PayPrice = li.payment;
            it.BuildTime = li.set_time;
            it.BuildXP = li.set_exp;
            it.BuildCount = li.set_max;
            it.next_item_template_id = li.next_item_template_id;
            it.set_max = li.set_max;
            it.sell_flag = li.sell_flag;
            it.back_flag = li.back_flag;
            it.way_type = li.way_type;
            it.map_type = li.map_type;
            it.pretty_type = li.pretty_type;
            it.pretty_value = li.pretty_value;
            // The income fields from get_time to get_exp are copied only for shops; other types
            // leave them at 0.
            it.get_time = li.get_time;
            it.get_now_payment = li.get_now_payment;
            it.end_payment = li.end_payment;
            it.get_money = li.get_money;
            it.get_exp = li.get_exp;
			items.Add(it);
		}
		
	}
	
	/// <summary>
	/// 家一覧を追加する
	/// </summary>
	/// <param name="list">家一覧</param>
	public static void AddHouseList(Talrora.Net.tm_house_info list)
	{
		
		for (int i = 0; i < list.items.Length; ++i)
		{
			Talrora.Net.tm_house_info_list li = list.items[i];
            Item it = new Item();
            it.Type = Type.House;
            it.ID = li.item_template_id;
            it.Name = li.item_template_id.ToString();
            it.Info = li.item_template_id.ToString();
			int format = li.area_type;
            it.GridWidth = (format >> (4*1)) & 0xF;
            it.GridHeight = (format >> (4*0)) & 0xF;
            it.UnlockRank = 0;
            it.CoinPrice = li.price;
            it.PayPrice = li.payment;
            it.BuildTime = li.set_time;
            it.BuildXP = li.set_exp;
            it.BuildCount = li.set_max;
            it.next_item_template_id = li.next_item_template_id;
            it.set_max = li.set_max;
            it.sell_flag = li.sell_flag;
            it.back_flag = li.back_flag;
            it.way_type = li.way_type;
            it.map_type = li.map_type;
            it.pretty_type = li.pretty_type;
            it.pretty_value = li.pretty_value;
            // Houses copy character_id but, unlike shops, none of the income fields.
            it.character_id = li.character_id;
			items.Add(it);
		}
		
	}
	
	/// <summary>
	/// アイテム一覧を追加する
	/// </summary>
	/// <param name="list">アイテム一覧</param>
	public static void AddObjectList(Talrora.Net.tm_object_info list)
	{
		
		for (int i = 0; i < list.items.Length; ++i)
		{
			Talrora.Net.tm_object_info_list li = list.items[i];
            Item it = new Item();
            it.Type = Type.Object;
            it.ID = li.item_template_id;
            it.Name = li.item_template_id.ToString();
            it.Info = li.item_template_id.ToString();
			int format = li.area_type;
            it.GridWidth = (format >> (4*1)) & 0xF;
            it.GridHeight = (format >> (4*0)) & 0xF;
            it.UnlockRank = 0;
            it.CoinPrice = li.price;
            it.PayPrice = li.payment;
            it.BuildTime = li.set_time;
            it.BuildXP = li.set_exp;
            it.BuildCount = li.set_max;
            it.next_item_template_id = li.next_item_template_id;
            // Objects are the only non-shop type that copies end_payment.
            it.end_payment = li.end_payment;
            it.set_max = li.set_max;
            it.sell_flag = li.sell_flag;
            it.back_flag = li.back_flag;
            it.way_type = li.way_type;
            it.map_type = li.map_type;
            it.pretty_type = li.pretty_type;
            it.pretty_value = li.pretty_value;
			items.Add(it);
		}
		
	}
	
	/// <summary>
	/// パズル一覧を追加する
	/// </summary>
	/// <param name="list">パズル一覧</param>
	public static void AddPuzzleList(Talrora.Net.tm_puzzle_info list)
	{
		
		for (int i = 0; i < list.items.Length; ++i)
		{
			Talrora.Net.tm_puzzle_info_list li = list.items[i];
            Item it = new Item();
            it.Type = Type.Puzzle;
            it.ID = li.item_template_id;
            it.Name = li.item_template_id.ToString();
            it.Info = li.item_template_id.ToString();
			int format = li.area_type;
            it.GridWidth = (format >> (4*1)) & 0xF;
            it.GridHeight = (format >> (4*0)) & 0xF;
            it.UnlockRank = 0;
            it.CoinPrice = li.price;
            it.PayPrice = li.payment;
            it.BuildTime = li.set_time;
            it.BuildXP = li.set_exp;
            it.BuildCount = li.set_max;
            it.next_item_template_id = li.next_item_template_id;
            it.set_max = li.set_max;
            it.sell_flag = li.sell_flag;
            it.back_flag = li.back_flag;
            it.way_type = li.way_type;
            it.map_type = li.map_type;
            it.pretty_type = li.pretty_type;
            it.pretty_value = li.pretty_value;
			items.Add(it);
		}
		
	}
	
	/// <summary>
	/// プランター一覧を追加する
	/// </summary>
	/// <param name="list">プランター一覧</param>
	public static void AddPlanterList(Talrora.Net.tm_planter_info list)
	{
		
		for (int i = 0; i < list.items.Length; ++i)
		{
			Talrora.Net.tm_planter_info_list li = list.items[i];
            Item it = new Item();
            it.Type = Type.Planter;
            it.ID = li.item_template_id;
            it.Name = li.item_template_id.ToString();
            it.Info = li.item_template_id.ToString();
			int format = li.area_type;
            it.GridWidth = (format >> (4*1)) & 0xF;
            it.GridHeight = (format >> (4*0)) & 0xF;
            it.UnlockRank = 0;
            it.CoinPrice = li.price;
            it.PayPrice = li.payment;
            it.BuildTime = li.set_time;
            it.BuildXP = li.set_exp;
            it.BuildCount = li.set_max;
            it.next_item_template_id = li.next_item_template_id;
            it.set_max = li.set_max;
            it.sell_flag = li.sell_flag;
            it.back_flag = li.back_flag;
            it.way_type = li.way_type;
            it.map_type = li.map_type;
            it.pretty_type = li.pretty_type;
            it.pretty_value = li.pretty_value;
            // Planters are the only type that fills the boost fields.
            it.boostType = li.boost_type;
            it.boostValue = li.boost_value;
			items.Add(it);
		}
		
	}
	
	/// <summary>
	/// デコレーション一覧を追加する
	/// </summary>
	/// <param name="list">デコレーション一覧</param>
	public static void AddDecorationList(Talrora.Net.tm_decoration_info list)
	{
		
		for (int i = 0; i < list.items.Length; ++i)
		{
			Talrora.Net.tm_decoration_info_list li = list.items[i];
            Item it = new Item();
            it.Type = Type.Decoration;
            it.ID = li.item_template_id;
            it.Name = li.item_template_id.ToString();
            it.Info = li.item_template_id.ToString();
            // Decoration records supply no footprint, timing or placement data. Grid size,
            // BuildTime, BuildCount, set_max and map_type therefore stay 0, which makes IsBuilding
            // true and Place Ground.
            it.CoinPrice = li.price;
            it.PayPrice = li.payment;
            it.next_item_template_id = li.next_item_template_id;
            it.pretty_type = li.pretty_type;
            it.pretty_value = li.pretty_value;
            it.character_id = li.character_id;
			items.Add(it);
		}
		
	}
	
	/// <summary>
	/// 設置物情報を返す
	/// </summary>
	/// <param name="ID">設置物ID</param>
	/// <returns>設置物情報</returns>
	public static Item GetItemFromID(int ID)
	{
		// Linear scan in insertion order that returns the first item whose ID matches.
		foreach(Item item in items)
		{
			if(item.ID == ID)
			{
				return item;
			}
		}
		// No item has this ID; callers such as the chain walks treat null as the end of the chain.
		return null;
	}
	
	/// <summary>
	/// データを取得する
	/// </summary>
	/// <param name="typeMask">取得するタイプ</param>
	/// <returns>アイテム一覧</returns>
	public static Item[] GetItemFromTypes(int typeMask)
	{
		return items.ToArray();
	}

	/// <summary>
	/// 設置物のタイプに沿った内容を返す
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <returns>アイテム一覧</returns>
	public static Item[] GetItemWithType(Type type)
	{
		// Filters with LINQ into a new array, so changes to the array do not alter the catalog.
		return items.Where(p => p.Type == type).ToArray();
	}
	
	/// <summary>
	/// レベルアップを含めた設置物情報一覧を返す
	/// </summary>
	/// <param name="id">設置物ID</param>
	/// <returns>設置物情報一覧</returns>
	public static Item[] GetItemIncludeLevelup(int id)
	{
		// An unknown ID returns null rather than an empty array.
		var result = GetItemFromID(id);
		if (result == null)
		{
			return null;
		}
		List<Item> list = new List<Item>();
		list.Add(result);
		
	
		// Only Shop and House items are expanded into their upgrade chain; every other type
		// returns just the requested item.
		if(result.Type == Type.Shop || result.Type == Type.House)
		{
			// Forward walk first, then the backward walk. For a chain A→B→C, asking for B gives
			// [B, C, A]: the item itself, the later levels in order, then the earlier levels
			// nearest first.
			Item next = GetItemFromID(result.next_item_template_id);
			while(next != null)
			{
				list.Add(next);
				next = GetItemFromID(next.next_item_template_id);
			}
	        Item prev = GetPrevItem(result.ID);
	        while (prev != null)
	        {
	            list.Add(prev);
	            prev = GetPrevItem(prev.ID);
	        }
		}
		
		
		return list.ToArray();
	}
	
	/// <summary>
	/// アイテムのひとつ前のアイテムを返す。アップグレードされるので
	/// </summary>
	/// <param name="id">アイテムID</param>
	/// <returns>アイテム情報、ない場合はnull</returns>
	public static Item GetPrevItem(int id)
	{
		// Returns the first item whose next_item_template_id equals the given ID, which means the
		// level that upgrades into it.
		foreach(Item item in items)
		{
			if(item.next_item_template_id == id)
			{
				return item;
			}
		}
		return null;
    }
}
