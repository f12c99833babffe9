/*
 * Holds master-data tables that arrive as MessagePack arrays, each as a pair of classes: a
 * container whose Parse turns an object array into an items array of rows through
 * MsgPackHelper.ParseArrayList, and a row class whose Parse copies fixed positions of its object
 * array into int or string fields. Lookups on the containers scan items in order and return the
 * first match or null, or an array of every match. Parse must run before any lookup because items
 * is null until it is assigned. Several row types test whether they are in effect by comparing
 * stored open and close times with MCSystem.GetUnixTimeServerTime cast to uint, where 0 means no
 * bound on that side. The town level table converts between experience and level by scanning rows
 * from index 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldavelMC.Unity;
namespace Talrora.Net {

/// <summary>
/// Container of minigame event rows. GetCurrentEvent prefers an open row with a nonzero event_id
/// and falls back to the row whose event_id is 0.
/// </summary>
public class tm_minigame_event_item : IMsgPack {
    public tm_minigame_event_item_list[] items;

    public tm_minigame_event_item(){}

    public void Parse(object[] obj) {
        // Replaces any earlier items array.
        items = MsgPackHelper.ParseArrayList<tm_minigame_event_item_list>( obj );
    }

    /// <summary>
    /// Returns the first row for minigame_id with a nonzero event_id that is open now. Failing
    /// that, it returns the first row for that minigame with event_id 0, with no time check, and
    /// otherwise null. Example: with rows (5, event 0) and (5, event 3, open), minigame 5 gets the
    /// event 3 row; once event 3 has closed, it gets the event 0 row. The int minigame_id and the
    /// uint argument both widen to long, so a negative stored id never matches.
    /// </summary>
    public tm_minigame_event_item_list GetCurrentEvent( uint minigame_id ) {
        // Read once, so every row in the first pass is judged against the same instant.
        uint now_time = (uint)MCSystem.GetUnixTimeServerTime();

        // 種類の当たるイベント
        foreach( tm_minigame_event_item_list i in items ) {
            if( i.minigame_id != minigame_id )	continue;
            // Rows with event_id 0 are left for the fallback pass below.
            if( i.event_id == 0 )	continue;

            if( i.IsOpen(now_time) )	return i;
        }

        // 種類は当たるけど今ないイベント
        foreach( tm_minigame_event_item_list i in items ) {
            if( i.minigame_id != minigame_id )	continue;
            // The time window of an event_id 0 row is not checked.
            if( i.event_id == 0 )	return i;
        }

        // Reached when the minigame has no rows, or has only closed events and no event_id 0 row.
        return null;
    }
}

/// <summary>
/// One event row. Parse needs at least ten elements in this order, and Convert.ToInt32 throws on
/// values it cannot convert or that overflow int.
/// </summary>
public class tm_minigame_event_item_list : IMsgPack {
    public int  minigame_id;
    public int  event_id;
    public int  start_time;
    public int  end_time;
    public int  get_ticket;
    public int  get_money;
    public int  get_exp;
    public int  get_ticket_piece;
    public int  get_item;
    public int  get_item_count;

    public tm_minigame_event_item_list(){}

    public void Parse(object[] obj) {
        minigame_id  = Convert.ToInt32(obj[0]);
        event_id  = Convert.ToInt32(obj[1]);
        start_time  = Convert.ToInt32(obj[2]);
        end_time  = Convert.ToInt32(obj[3]);
        get_ticket  = Convert.ToInt32(obj[4]);
        get_money  = Convert.ToInt32(obj[5]);
        get_exp  = Convert.ToInt32(obj[6]);
        get_ticket_piece  = Convert.ToInt32(obj[7]);
        get_item  = Convert.ToInt32(obj[8]);
        get_item_count  = Convert.ToInt32(obj[9]);
    }

    /// <summary>イベントが開催されているかどうか</summary>
    public bool IsOpen(uint time) {
        // Both bounds are inclusive and 0 disables a bound. Example: with start_time 100 and
        // end_time 200, times 100 through 200 give true, while 99 or 201 give false; start_time 0
        // with end_time 200 is open for every time up to 200. The uint cast makes a negative
        // stored time compare as a very large value.
        if( start_time != 0 && (uint)start_time > time )	return false;
        if( end_time != 0 && (uint)end_time < time )	return false;
        
        return true;
    }
}
/// <summary>
/// Container of per-minigame settings rows looked up by minigame_id.
/// </summary>
public class tm_minigame_info : IMsgPack {
    public tm_minigame_info_list[] items;

    public tm_minigame_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_info_list>( obj );
    }

    /// <summary>
    /// Returns the first row whose minigame_id equals the argument, or null. The int and uint
    /// operands widen to long before comparing.
    /// </summary>
    public tm_minigame_info_list Get( uint minigame_id ) {
        foreach( tm_minigame_info_list i in items ) {
            if( i.minigame_id == minigame_id ) {
                return i;
            }
        }
        return null;
    }
}

/// <summary>
/// Settings for one minigame. Parse reads positions 0 through 13.
/// </summary>
public class tm_minigame_info_list : IMsgPack {
    public int  minigame_id;
    public int  payment;
    public int  price;
    public int  open_time;
    public int  close_time;
    public int  rank_max;
    public int  novice_count;
    public int  good_play_count;
    public int  get_ticket_over;
    public int  get_money_over;
    public int  get_exp_over;
    public int  get_ticket_piece_over;
    public int  get_item_over;
    public int  get_item_count_over;

    public tm_minigame_info_list(){}

    public void Parse(object[] obj) {
        minigame_id  = Convert.ToInt32(obj[0]);
        payment  = Convert.ToInt32(obj[1]);
        price  = Convert.ToInt32(obj[2]);
        open_time  = Convert.ToInt32(obj[3]);
        close_time  = Convert.ToInt32(obj[4]);
        rank_max  = Convert.ToInt32(obj[5]);
        novice_count  = Convert.ToInt32(obj[6]);
        good_play_count  = Convert.ToInt32(obj[7]);
        get_ticket_over  = Convert.ToInt32(obj[8]);
        get_money_over  = Convert.ToInt32(obj[9]);
        get_exp_over  = Convert.ToInt32(obj[10]);
        get_ticket_piece_over  = Convert.ToInt32(obj[11]);
        get_item_over  = Convert.ToInt32(obj[12]);
        get_item_count_over  = Convert.ToInt32(obj[13]);
    }

    /// <summary>イベント開催時間内かどうか</summary>
    public bool IsTimeEventOpen() {
        // Same inclusive window with 0 as no bound. Here the int fields are widened against the
        // uint time instead of being cast, so a negative open_time counts as already reached.
        // Example: with open_time 0 and close_time 500, time 500 gives true and 501 gives false.
        uint now_time = (uint)MCSystem.GetUnixTimeServerTime();
        if( open_time != 0 && open_time > now_time )	return false;
        if( close_time != 0 && close_time < now_time )	return false;

        return true;
    }
}

/// <summary>
/// Rows keyed by minigame_id. Get takes an int here, while tm_minigame_info.Get takes a uint.
/// </summary>
public class tm_minigame_info_0 : IMsgPack {
    public tm_minigame_info_0_list[] items;

    public tm_minigame_info_0(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_info_0_list>( obj );
    }

    /// <summary>
    /// First row with that minigame_id, or null.
    /// </summary>
    public tm_minigame_info_0_list Get( int minigame_id ) {
        foreach( tm_minigame_info_0_list i in items ) {
            if( i.minigame_id == minigame_id ) {
                return i;
            }
        }
        return null;
    }

}

/// <summary>
/// Parse reads positions 0 through 4.
/// </summary>
public class tm_minigame_info_0_list : IMsgPack {
    public int  minigame_id;
    public int  add_score;
    public int  recovery_time;
    public int  max_time;
    public int  add_grow_count;

    public tm_minigame_info_0_list(){}

    public void Parse(object[] obj) {
        minigame_id  = Convert.ToInt32(obj[0]);
        add_score  = Convert.ToInt32(obj[1]);
        recovery_time  = Convert.ToInt32(obj[2]);
        max_time  = Convert.ToInt32(obj[3]);
        add_grow_count  = Convert.ToInt32(obj[4]);
    }
}

/// <summary>
/// Has no lookup method; items is public and is read directly.
/// </summary>
public class tm_minigame_item_list : IMsgPack {
    public tm_minigame_item_list_list[] items;

    public tm_minigame_item_list(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_item_list_list>( obj );
    }
}

/// <summary>
/// Parse reads positions 0 through 2.
/// </summary>
public class tm_minigame_item_list_list : IMsgPack {
    public int  minigame_id;
    public int  item_template_id;
    public int  first_add_count;

    public tm_minigame_item_list_list(){}

    public void Parse(object[] obj) {
        minigame_id  = Convert.ToInt32(obj[0]);
        item_template_id  = Convert.ToInt32(obj[1]);
        first_add_count  = Convert.ToInt32(obj[2]);
    }
}

/// <summary>
/// Has no lookup method; items is read directly.
/// </summary>
public class tm_minigame_item_list_0 : IMsgPack {
    public tm_minigame_item_list_0_list[] items;

    public tm_minigame_item_list_0(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_item_list_0_list>( obj );
    }
}

/// <summary>
/// Parse reads positions 0 and 1.
/// </summary>
public class tm_minigame_item_list_0_list : IMsgPack {
    public int  item_template_id;
    public int  probability;

    public tm_minigame_item_list_0_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        probability  = Convert.ToInt32(obj[1]);
    }
}

/// <summary>
/// Per-level rows for a minigame, looked up by exact level.
/// </summary>
public class tm_minigame_levelup_info_0 : IMsgPack {
    public tm_minigame_levelup_info_0_list[] items;

    public tm_minigame_levelup_info_0(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_levelup_info_0_list>( obj );
    }

    /// <summary>
    /// Returns the first row with exactly this level, or null; there is no fallback to a nearby
    /// level.
    /// </summary>
    public tm_minigame_levelup_info_0_list Get( int level ) {
        foreach( tm_minigame_levelup_info_0_list i in items ) {
            if( i.level == level ) {
                return i;
            }
        }
        return null;
    }
}

/// <summary>
/// Parse reads positions 0 through 7.
/// </summary>
public class tm_minigame_levelup_info_0_list : IMsgPack {
    public int  level;
    public int  drop_kind_num;
    public int  time_desc;
    public int  lvup_cond_num;
    public int  reset_time_per;
    public int  probability;
    public int  get_count;
    public int  mag_combo_score;

    public tm_minigame_levelup_info_0_list(){}

    public void Parse(object[] obj) {
        level  = Convert.ToInt32(obj[0]);
        drop_kind_num  = Convert.ToInt32(obj[1]);
        time_desc  = Convert.ToInt32(obj[2]);
        lvup_cond_num  = Convert.ToInt32(obj[3]);
        reset_time_per  = Convert.ToInt32(obj[4]);
        probability  = Convert.ToInt32(obj[5]);
        get_count  = Convert.ToInt32(obj[6]);
        mag_combo_score  = Convert.ToInt32(obj[7]);
    }
}
/// <summary>
/// Rank rows, of which a minigame may have several.
/// </summary>
public class tm_minigame_rank_info : IMsgPack {
    public tm_minigame_rank_info_list[] items;

    public tm_minigame_rank_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_rank_info_list>( obj );
    }

    /// <summary>
    /// Collects every row for minigame_id and returns them in ascending rank_score order. Example:
    /// scores 300, 100 and 200 come back as 100, 200 and 300. OrderBy is stable, so rows with equal
    /// scores keep their order in items. The result is an empty array, not null, when nothing
    /// matches.
    /// </summary>
    public tm_minigame_rank_info_list[] Get( uint minigame_id ) {
        List<tm_minigame_rank_info_list>    temp = new List<tm_minigame_rank_info_list>();

        foreach( tm_minigame_rank_info_list i in items ) {
            if( i.minigame_id == minigame_id ) {
                temp.Add( i );
            }
        }

        return temp.OrderBy( (p)=>p.rank_score ).ToArray();
    }
}

/// <summary>
/// Parse reads positions 0 through 9.
/// </summary>
public class tm_minigame_rank_info_list : IMsgPack {
    public int  minigame_id;
    public int  rank;
    public int  rank_score;
    public int  grow_count;
    public int  get_ticket;
    public int  get_money;
    public int  get_exp;
    public int  get_ticket_piece;
    public int  get_item;
    public int  get_item_count;

    public tm_minigame_rank_info_list(){}

    public void Parse(object[] obj) {
        minigame_id  = Convert.ToInt32(obj[0]);
        rank  = Convert.ToInt32(obj[1]);
        rank_score  = Convert.ToInt32(obj[2]);
        grow_count  = Convert.ToInt32(obj[3]);
        get_ticket  = Convert.ToInt32(obj[4]);
        get_money  = Convert.ToInt32(obj[5]);
        get_exp  = Convert.ToInt32(obj[6]);
        get_ticket_piece  = Convert.ToInt32(obj[7]);
        get_item  = Convert.ToInt32(obj[8]);
        get_item_count  = Convert.ToInt32(obj[9]);
    }
}
/// <summary>
/// Minigame shop rows keyed by the pair of minigame_id and item_template_id.
/// </summary>
public class tm_minigame_shop_list : IMsgPack {
    public tm_minigame_shop_list_list[] items;

    public tm_minigame_shop_list(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_minigame_shop_list_list>( obj );
    }

    /// <summary>
    /// Both ids must match; the first such row is returned, or null.
    /// </summary>
    public tm_minigame_shop_list_list Get( int minigame_id, int item_template_id ) {
        foreach( tm_minigame_shop_list_list i in items ) {
            if( i.minigame_id != minigame_id )	continue;
            if( i.item_template_id != item_template_id )	continue;
            return i;
        }
        return null;
    }

}

/// <summary>
/// Parse reads positions 0 through 8.
/// </summary>
public class tm_minigame_shop_list_list : IMsgPack {
    public int  minigame_id;
    public int  item_template_id;
    public int  count;
    public int  draw_flag;
    public int  payment;
    public int  price;
    public int  view_priority;
    public int  new_arrived;
    public int  sale_flag;

    public tm_minigame_shop_list_list(){}

    public void Parse(object[] obj) {
        minigame_id  = Convert.ToInt32(obj[0]);
        item_template_id  = Convert.ToInt32(obj[1]);
        count  = Convert.ToInt32(obj[2]);
        draw_flag  = Convert.ToInt32(obj[3]);
        payment  = Convert.ToInt32(obj[4]);
        price  = Convert.ToInt32(obj[5]);
        view_priority  = Convert.ToInt32(obj[6]);
        new_arrived  = Convert.ToInt32(obj[7]);
        sale_flag  = Convert.ToInt32(obj[8]);
    }
}
/// <summary>
/// Rows that each hold one string.
/// </summary>
public class tm_ng_word_part_text : IMsgPack {
    public tm_ng_word_part_text_list[] items;

    public tm_ng_word_part_text(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_ng_word_part_text_list>( obj );
    }
}

public class tm_ng_word_part_text_list : IMsgPack {
    public string  ng_word;

    public tm_ng_word_part_text_list(){}

    public void Parse(object[] obj) {
        // obj[0] must be a byte array, because the as cast yields null for any other type and
        // Encoding.GetString throws ArgumentNullException on null. The bytes are decoded as UTF-8.
        ng_word  = System.Text.Encoding.UTF8.GetString( obj[0] as byte[] );
    }
}
/// <summary>
/// Same shape as tm_ng_word_part_text, but a separate table.
/// </summary>
public class tm_ng_word_text : IMsgPack {
    public tm_ng_word_text_list[] items;

    public tm_ng_word_text(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_ng_word_text_list>( obj );
    }
}

public class tm_ng_word_text_list : IMsgPack {
    public string  ng_word;

    public tm_ng_word_text_list(){}

    public void Parse(object[] obj) {
        // Same decoding rule as tm_ng_word_part_text_list: obj[0] must be a byte array holding
        // UTF-8.
        ng_word  = System.Text.Encoding.UTF8.GetString( obj[0] as byte[] );
    }
}

/// <summary>
/// NPC shop rows looked up by item_template_id.
/// </summary>
public class tm_npc_shop_list : IMsgPack {
    public tm_npc_shop_list_list[] items;

    public tm_npc_shop_list(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_npc_shop_list_list>( obj );
    }

    /// <summary>
    /// Matches id against item_template_id and returns the first match, or null.
    /// </summary>
    public tm_npc_shop_list_list Get( int id ) {
        foreach( tm_npc_shop_list_list i in items ) {
            if( i.item_template_id == id ) {
                return i;
            }
        }
        return null;
    }
}

/// <summary>
/// Parse reads positions 0 through 8. shop_tag packs two digits, which ShopTag and IsSpecial read
/// separately.
/// </summary>
public class tm_npc_shop_list_list : IMsgPack {
    public int  item_template_id;
    public int  shop_tag;
    public int  draw_flag;
    public int  payment;
    public int  price;
    public int  view_priority;
    public int  new_arrived;
    public int  open_time;
    public int  close_time;

    public tm_npc_shop_list_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        shop_tag  = Convert.ToInt32(obj[1]);
        draw_flag  = Convert.ToInt32(obj[2]);
        payment  = Convert.ToInt32(obj[3]);
        price  = Convert.ToInt32(obj[4]);
        view_priority  = Convert.ToInt32(obj[5]);
        new_arrived  = Convert.ToInt32(obj[6]);
        open_time  = Convert.ToInt32(obj[7]);
        close_time  = Convert.ToInt32(obj[8]);
    }

    /// <summary>
    /// Ones digit of shop_tag. Example: 123 gives 3, and 20 gives 0. The C# remainder keeps the
    /// sign, so a shop_tag of -7 gives -7.
    /// </summary>
    public int ShopTag{
        get{
            return shop_tag % 10;
        }
    }
    /// <summary>
    /// Inclusive window with 0 as no bound. The current time is read on each call, and the int
    /// fields widen against the uint time.
    /// </summary>
    public bool IsOpen() {
        uint now_time = (uint)MCSystem.GetUnixTimeServerTime();
        if( open_time != 0 && open_time > now_time )	return false;
        if( close_time != 0 && close_time < now_time )	return false;

        return true;
    }

    /// <summary>
    /// True when the tens digit of shop_tag is nonzero. Example: 123 gives 12 % 10 = 2, so true;
    /// 105 gives 10 % 10 = 0, so false; 7 gives 0, so false.
    /// </summary>
    public bool IsSpecial() {
        return !( shop_tag/10%10 == 0 );
    }
}
/// <summary>
/// Has no lookup method; items is read directly.
/// </summary>
public class tm_object_info : IMsgPack {
    public tm_object_info_list[] items;

    public tm_object_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_object_info_list>( obj );
    }
}

/// <summary>
/// Parse reads positions 0 through 16. The same seventeen-field layout recurs in the planter,
/// puzzle and shop info rows.
/// </summary>
public class tm_object_info_list : IMsgPack {
    public int  item_template_id;
    public int  area_type;
    public int  map_type;
    public int  reserved_x;
    public int  reserved_y;
    public int  payment;
    public int  price;
    public int  sell_flag;
    public int  back_flag;
    public int  set_max;
    public int  set_exp;
    public int  set_time;
    public int  end_payment;
    public int  next_item_template_id;
    public int  way_type;
    public int  pretty_type;
    public int  pretty_value;

    public tm_object_info_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        area_type  = Convert.ToInt32(obj[1]);
        map_type  = Convert.ToInt32(obj[2]);
        reserved_x  = Convert.ToInt32(obj[3]);
        reserved_y  = Convert.ToInt32(obj[4]);
        payment  = Convert.ToInt32(obj[5]);
        price  = Convert.ToInt32(obj[6]);
        sell_flag  = Convert.ToInt32(obj[7]);
        back_flag  = Convert.ToInt32(obj[8]);
        set_max  = Convert.ToInt32(obj[9]);
        set_exp  = Convert.ToInt32(obj[10]);
        set_time  = Convert.ToInt32(obj[11]);
        end_payment  = Convert.ToInt32(obj[12]);
        next_item_template_id  = Convert.ToInt32(obj[13]);
        way_type  = Convert.ToInt32(obj[14]);
        pretty_type  = Convert.ToInt32(obj[15]);
        pretty_value  = Convert.ToInt32(obj[16]);
    }
}
/// <summary>
/// Has no lookup method; items is read directly.
/// </summary>
public class tm_planter_info : IMsgPack {
    public tm_planter_info_list[] items;

    public tm_planter_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_planter_info_list>( obj );
    }
}

/// <summary>
/// Same positions 0 through 16 as tm_object_info_list, plus boost_type at 17 and boost_value at 18.
/// </summary>
public class tm_planter_info_list : IMsgPack {
    public int  item_template_id;
    public int  area_type;
    public int  map_type;
    public int  reserved_x;
    public int  reserved_y;
    public int  payment;
    public int  price;
    public int  sell_flag;
    public int  back_flag;
    public int  set_max;
    public int  set_exp;
    public int  set_time;
    public int  end_payment;
    public int  next_item_template_id;
    public int  way_type;
    public int  pretty_type;
    public int  pretty_value;
    public int  boost_type;
    public int  boost_value;

    public tm_planter_info_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        area_type  = Convert.ToInt32(obj[1]);
        map_type  = Convert.ToInt32(obj[2]);
        reserved_x  = Convert.ToInt32(obj[3]);
        reserved_y  = Convert.ToInt32(obj[4]);
        payment  = Convert.ToInt32(obj[5]);
        price  = Convert.ToInt32(obj[6]);
        sell_flag  = Convert.ToInt32(obj[7]);
        back_flag  = Convert.ToInt32(obj[8]);
        set_max  = Convert.ToInt32(obj[9]);
        set_exp  = Convert.ToInt32(obj[10]);
        set_time  = Convert.ToInt32(obj[11]);
        end_payment  = Convert.ToInt32(obj[12]);
        next_item_template_id  = Convert.ToInt32(obj[13]);
        way_type  = Convert.ToInt32(obj[14]);
        pretty_type  = Convert.ToInt32(obj[15]);
        pretty_value  = Convert.ToInt32(obj[16]);
        boost_type  = Convert.ToInt32(obj[17]);
        boost_value  = Convert.ToInt32(obj[18]);
    }
}
/// <summary>
/// Has no lookup method; items is read directly.
/// </summary>
public class tm_puzzle_info : IMsgPack {
    public tm_puzzle_info_list[] items;

    public tm_puzzle_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_puzzle_info_list>( obj );
    }
}

/// <summary>
/// Same layout, positions 0 through 16, as tm_object_info_list.
/// </summary>
public class tm_puzzle_info_list : IMsgPack {
    public int  item_template_id;
    public int  area_type;
    public int  map_type;
    public int  reserved_x;
    public int  reserved_y;
    public int  payment;
    public int  price;
    public int  sell_flag;
    public int  back_flag;
    public int  set_max;
    public int  set_exp;
    public int  set_time;
    public int  end_payment;
    public int  next_item_template_id;
    public int  way_type;
    public int  pretty_type;
    public int  pretty_value;

    public tm_puzzle_info_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        area_type  = Convert.ToInt32(obj[1]);
        map_type  = Convert.ToInt32(obj[2]);
        reserved_x  = Convert.ToInt32(obj[3]);
        reserved_y  = Convert.ToInt32(obj[4]);
        payment  = Convert.ToInt32(obj[5]);
        price  = Convert.ToInt32(obj[6]);
        sell_flag  = Convert.ToInt32(obj[7]);
        back_flag  = Convert.ToInt32(obj[8]);
        set_max  = Convert.ToInt32(obj[9]);
        set_exp  = Convert.ToInt32(obj[10]);
        set_time  = Convert.ToInt32(obj[11]);
        end_payment  = Convert.ToInt32(obj[12]);
        next_item_template_id  = Convert.ToInt32(obj[13]);
        way_type  = Convert.ToInt32(obj[14]);
        pretty_type  = Convert.ToInt32(obj[15]);
        pretty_value  = Convert.ToInt32(obj[16]);
    }
}
/// <summary>
/// Quest rows looked up by quest_id.
/// </summary>
public class tm_quest_list : IMsgPack {
    public tm_quest_list_list[] items;

    public tm_quest_list(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_quest_list_list>( obj );
    }

    /// <summary>
    /// First row with that quest_id, or null.
    /// </summary>
    public tm_quest_list_list Get( int id ) {
        foreach( tm_quest_list_list i in items ) {
            if( id == i.quest_id ) {
                return i;
            }
        }
        return null;
    }
}

/// <summary>
/// Parse reads positions 0 through 20, with value_0 to value_5 at 12 to 17.
/// </summary>
public class tm_quest_list_list : IMsgPack {
    public int  quest_id;
    public int  quest_level;
    public int  quest_type;
    public int  text_type;
    public int  draw_flag;
    public int  get_ticket;
    public int  get_money;
    public int  get_exp;
    public int  get_ticket_piece;
    public int  get_item;
    public int  get_item_count;
    public int  clear_type;
    public int  value_0;
    public int  value_1;
    public int  value_2;
    public int  value_3;
    public int  value_4;
    public int  value_5;
    public int  play_log_type;
    public int  open_time;
    public int  close_time;

    public tm_quest_list_list(){}

    public void Parse(object[] obj) {
        quest_id  = Convert.ToInt32(obj[0]);
        quest_level  = Convert.ToInt32(obj[1]);
        quest_type  = Convert.ToInt32(obj[2]);
        text_type  = Convert.ToInt32(obj[3]);
        draw_flag  = Convert.ToInt32(obj[4]);
        get_ticket  = Convert.ToInt32(obj[5]);
        get_money  = Convert.ToInt32(obj[6]);
        get_exp  = Convert.ToInt32(obj[7]);
        get_ticket_piece  = Convert.ToInt32(obj[8]);
        get_item  = Convert.ToInt32(obj[9]);
        get_item_count  = Convert.ToInt32(obj[10]);
        clear_type  = Convert.ToInt32(obj[11]);
        value_0  = Convert.ToInt32(obj[12]);
        value_1  = Convert.ToInt32(obj[13]);
        value_2  = Convert.ToInt32(obj[14]);
        value_3  = Convert.ToInt32(obj[15]);
        value_4  = Convert.ToInt32(obj[16]);
        value_5  = Convert.ToInt32(obj[17]);
        play_log_type  = Convert.ToInt32(obj[18]);
        open_time  = Convert.ToInt32(obj[19]);
        close_time  = Convert.ToInt32(obj[20]);
    }

    /// <summary>
    /// True when quest_type equals the integer value of questType.
    /// </summary>
    public bool IsType( ServerDefine questType ){
        return ( quest_type == (int)questType );
    }

    /// <summary>
    /// Inclusive window with 0 as no bound, read against the current time on each call.
    /// </summary>
    public bool IsOpen() {
        uint now_time = (uint)MCSystem.GetUnixTimeServerTime();
        if( open_time != 0 && open_time > now_time )	return false;
        if( close_time != 0 && close_time < now_time )	return false;
        
        return true;
    }
}
/// <summary>
/// Seed rows looked up by item id.
/// </summary>
public class tm_seed_info : IMsgPack {
    public tm_seed_info_list[] items;

    public tm_seed_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_seed_info_list>( obj );
    }

    /// <summary>
    /// Compares through itemID, which returns item_template_id, and gives the first match or null.
    /// </summary>
    public tm_seed_info_list GetFromID( int id ) {
        foreach( tm_seed_info_list i in items ) {
            if( i.itemID == id ) {
                return i;
            }
        }
        return null;
    }

}
/// <summary>
/// Parse reads positions 0 through 8.
/// </summary>
public class tm_seed_info_list : IMsgPack {
    public int  item_template_id;
    public int  type;
    public int  payment;
    public int  price;
    public int  grow_time;
    public int  dead_time;
    public int  get_now_payment;
    public int  get_money;
    public int  get_exp;

    public tm_seed_info_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        type  = Convert.ToInt32(obj[1]);
        payment  = Convert.ToInt32(obj[2]);
        price  = Convert.ToInt32(obj[3]);
        grow_time  = Convert.ToInt32(obj[4]);
        dead_time  = Convert.ToInt32(obj[5]);
        get_now_payment  = Convert.ToInt32(obj[6]);
        get_money  = Convert.ToInt32(obj[7]);
        get_exp  = Convert.ToInt32(obj[8]);
    }

    /// <summary>
    /// Read-only alias of item_template_id, used by GetFromID.
    /// </summary>
    public int itemID{
        get{
            return item_template_id;
        }
    }
}
/// <summary>
/// Shop item rows looked up by item_template_id.
/// </summary>
public class tm_shop_info : IMsgPack {
    public tm_shop_info_list[] items;

    public tm_shop_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_shop_info_list>( obj );
    }

    /// <summary>
    /// First row with that item_template_id, or null.
    /// </summary>
    public tm_shop_info_list Get( int id ) {
        foreach( tm_shop_info_list i in items ) {
            if( i.item_template_id == id ) {
                return i;
            }
        }
        return null;
    }

}

/// <summary>
/// Parse reads positions 0 through 21. The first seventeen match tm_object_info_list, and get_time
/// through get_exp follow at 17 to 21.
/// </summary>
public class tm_shop_info_list : IMsgPack {
    public int  item_template_id;
    public int  area_type;
    public int  map_type;
    public int  reserved_x;
    public int  reserved_y;
    public int  payment;
    public int  price;
    public int  sell_flag;
    public int  back_flag;
    public int  set_max;
    public int  set_exp;
    public int  set_time;
    public int  end_payment;
    public int  next_item_template_id;
    public int  way_type;
    public int  pretty_type;
    public int  pretty_value;
    public int  get_time;
    public int  get_now_payment;
    public int  get_ticket;
    public int  get_money;
    public int  get_exp;

    public tm_shop_info_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        area_type  = Convert.ToInt32(obj[1]);
        map_type  = Convert.ToInt32(obj[2]);
        reserved_x  = Convert.ToInt32(obj[3]);
        reserved_y  = Convert.ToInt32(obj[4]);
        payment  = Convert.ToInt32(obj[5]);
        price  = Convert.ToInt32(obj[6]);
        sell_flag  = Convert.ToInt32(obj[7]);
        back_flag  = Convert.ToInt32(obj[8]);
        set_max  = Convert.ToInt32(obj[9]);
        set_exp  = Convert.ToInt32(obj[10]);
        set_time  = Convert.ToInt32(obj[11]);
        end_payment  = Convert.ToInt32(obj[12]);
        next_item_template_id  = Convert.ToInt32(obj[13]);
        way_type  = Convert.ToInt32(obj[14]);
        pretty_type  = Convert.ToInt32(obj[15]);
        pretty_value  = Convert.ToInt32(obj[16]);
        get_time  = Convert.ToInt32(obj[17]);
        get_now_payment  = Convert.ToInt32(obj[18]);
        get_ticket  = Convert.ToInt32(obj[19]);
        get_money  = Convert.ToInt32(obj[20]);
        get_exp  = Convert.ToInt32(obj[21]);
    }
}
/// <summary>
/// Town level table. GetLevel and GetExp keep the last row that passes rather than stopping at the
/// first, so they yield the highest threshold reached only when rows are in ascending order.
/// </summary>
public class tm_town_levelup_info : IMsgPack {
    public tm_town_levelup_info_list[] items;

    public tm_town_levelup_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_town_levelup_info_list>( obj );
    }

    /// <summary>
    /// Starts at level 1 and scans from index 1, skipping items[0]. Every row whose exp is at or
    /// below the argument overwrites lv. Example with rows (1,0), (2,100), (3,250): exp 180 gives
    /// 2, exp 250 gives 3, and exp 50 gives 1. With fewer than two rows the result is always 1. The
    /// short cast truncates levels outside the short range.
    /// </summary>
    public short GetLevel( uint exp ) {
        int lv = 1;
        for( int i = 1 ; i < items.Length ; i++ ) {
            if( exp >= items[i].exp ) {
                lv = items[i].lv;
            }
        }
        return (short)lv;
    }

    /// <summary>
    /// Inverse of GetLevel: returns the exp of the last row, from index 1 on, whose lv is at or
    /// below the argument. With the same rows, lv 2 gives 100, lv 3 or more gives 250, and lv 1
    /// gives 0 because items[0] is skipped. A negative stored exp becomes a large value in the uint
    /// cast.
    /// </summary>
    public uint GetExp( short lv ) {
        int exp = 0;
        for( int i = 1 ; i < items.Length ; i++ ) {
            if( lv >= items[i].lv ) {
                exp = items[i].exp;
            }
        }
        return (uint)exp;
    }

    /// <summary>
    /// Unlike the two scans above, this one includes items[0]. It returns the first row with that
    /// lv, or null.
    /// </summary>
    public tm_town_levelup_info_list GetFromLv( short lv ) {
        foreach( tm_town_levelup_info_list i in items ) {
            if( i.lv == lv ) {
                return i;
            }
        }
        return null;
    }
}

/// <summary>
/// Parse reads positions 0 through 11.
/// </summary>
public class tm_town_levelup_info_list : IMsgPack {
    public int  lv;
    public int  exp;
    public int  town_size;
    public int  add_ticket;
    public int  add_money;
    public int  add_item_template_id_0;
    public int  add_item_template_id_1;
    public int  add_item_template_id_2;
    public int  add_count_0;
    public int  add_count_1;
    public int  add_count_2;
    public int  add_friend;

    public tm_town_levelup_info_list(){}

    public void Parse(object[] obj) {
        lv  = Convert.ToInt32(obj[0]);
        exp  = Convert.ToInt32(obj[1]);
        town_size  = Convert.ToInt32(obj[2]);
        add_ticket  = Convert.ToInt32(obj[3]);
        add_money  = Convert.ToInt32(obj[4]);
        add_item_template_id_0  = Convert.ToInt32(obj[5]);
        add_item_template_id_1  = Convert.ToInt32(obj[6]);
        add_item_template_id_2  = Convert.ToInt32(obj[7]);
        add_count_0  = Convert.ToInt32(obj[8]);
        add_count_1  = Convert.ToInt32(obj[9]);
        add_count_2  = Convert.ToInt32(obj[10]);
        add_friend  = Convert.ToInt32(obj[11]);
    }
}
/// <summary>
/// Has no lookup method; items is read directly.
/// </summary>
public class tm_town_sizeup_info : IMsgPack {
    public tm_town_sizeup_info_list[] items;

    public tm_town_sizeup_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_town_sizeup_info_list>( obj );
    }
}

/// <summary>
/// Parse reads positions 0 through 5.
/// </summary>
public class tm_town_sizeup_info_list : IMsgPack {
    public int  size;
    public int  payment;
    public int  price;
    public int  unlock_lv;
    public int  set_time;
    public int  end_payment;

    public tm_town_sizeup_info_list(){}

    public void Parse(object[] obj) {
        size  = Convert.ToInt32(obj[0]);
        payment  = Convert.ToInt32(obj[1]);
        price  = Convert.ToInt32(obj[2]);
        unlock_lv  = Convert.ToInt32(obj[3]);
        set_time  = Convert.ToInt32(obj[4]);
        end_payment  = Convert.ToInt32(obj[5]);
    }
}
/// <summary>
/// Unlock trigger rows. One item id can have several rows, so both single and multiple lookups
/// exist.
/// </summary>
public class tm_unlock_trigger_info : IMsgPack {
    public tm_unlock_trigger_info_list[] items;

    public tm_unlock_trigger_info(){}

    public void Parse(object[] obj) {
        items = MsgPackHelper.ParseArrayList<tm_unlock_trigger_info_list>( obj );
    }

    /// <summary>
    /// First row for the item, compared through itemID, or null.
    /// </summary>
    public tm_unlock_trigger_info_list GetFromID( int id ) {
        foreach( tm_unlock_trigger_info_list i in items ) {
            if( i.itemID == id ) {
                return i;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Every row for the item, in items order; an empty array when none match.
    /// </summary>
    public tm_unlock_trigger_info_list[] GetsFromID( int id ) {
        List <tm_unlock_trigger_info_list> ret = new List<tm_unlock_trigger_info_list>();

        foreach( tm_unlock_trigger_info_list i in items ) {
            if( i.itemID == id ) {
                ret.Add( i );
            }
        }
        return ret.ToArray();
    }

    /// <summary>
    /// Keeps rows whose unlock_type equals (int)ServerDefine.PLAYER_INVALID_ID and whose
    /// unlock_value equals level, with level widened from short. Returns an empty array when none
    /// match.
    /// </summary>
    public tm_unlock_trigger_info_list[] GetUnlockTownLevelItems( short level ) {
        List <tm_unlock_trigger_info_list> ret = new List<tm_unlock_trigger_info_list>();

        foreach( tm_unlock_trigger_info_list i in items ) {
            if( !i.IsType(ServerDefine.PLAYER_INVALID_ID) ) continue;
            if( i.unlock_value != level ) continue;
            ret.Add( i );
        }
        return ret.ToArray();
    }
}

/// <summary>
/// Parse reads positions 0 through 2.
/// </summary>
public class tm_unlock_trigger_info_list : IMsgPack {
    public int  item_template_id;
    public int  unlock_type;
    public int  unlock_value;

    public tm_unlock_trigger_info_list(){}

    public void Parse(object[] obj) {
        item_template_id  = Convert.ToInt32(obj[0]);
        unlock_type  = Convert.ToInt32(obj[1]);
        unlock_value  = Convert.ToInt32(obj[2]);
    }

    /// <summary>
    /// Read-only alias of item_template_id, used by the lookups above.
    /// </summary>
    public int itemID{
        get{
            return item_template_id;
        }
    }

    /// <summary>
    /// Only unlock_type 0 is gated. It returns false while unlock_value exceeds
    /// GameDataManager.TownInfo.level and true once the level reaches it; every other unlock_type
    /// returns true here. Example: with unlock_value 5, town level 4 gives false and level 5 gives
    /// true.
    /// </summary>
    public bool Unlock(){
        if( unlock_type == 0 && 
            unlock_value > GameDataManager.TownInfo.level )	return false;
        return true;
    }

    /// <summary>
    /// True when unlock_type equals the integer value of type.
    /// </summary>
    public bool IsType( ServerDefine type){
        return ( unlock_type == (int)type );
    }
}
}
