using System;
using MsgPack;

namespace Talrora.Net
{
	public static class MsgPackHelper
	{
		/// <summary>
		/// A null objs throws; an element that is not an object[] is handed to Parse as null.
		/// </summary>
		public static T[] ParseArrayList<T>(object[] objs) where T : IMsgPack, new()
		{
			T[] arrItems = new T[objs.Length];
			
			for( int i=0, n=objs.Length; i<n; ++i ){
				arrItems[i] = new T();
				arrItems[i].Parse( objs[i] as object[] );
			}
			
			return arrItems;
		}
		
		public static byte[] Uncompress(byte[] data)
		{
			// The first byte, after XOR with 0x9a, is the compression flag: any nonzero value
			// means the rest is zlib data.
			bool isCompress = (data[0] ^ 0x9a) != 0;
			// An empty input throws on data[0]; a one-byte input gives an empty result.
			byte[] dataUncompress = new byte[ data.Length-1 ];
			
			//先頭の１バイトは圧縮観察Flagなので飛ばす
			for( int i=1,n=data.Length; i<n; ++i ){
				// The mask is undone on a copy, so unlike TalroraNetCache.Update the input array
				// is left unchanged.
				dataUncompress[i-1] = (byte)(data[i] ^ 0x9a);
			}

			if( isCompress ){
				dataUncompress = Ionic.Zlib.ZlibStream.UncompressBuffer( dataUncompress );
			}
			
			return dataUncompress;
		}
		
		public static T Parse<T>(byte[] data) where T : IMsgPack, new(){
			
			T retVal = new T();
			BoxingPacker unpacker = new BoxingPacker();
			retVal.Parse( (object[])unpacker.Unpack( data ) );
			
			return retVal;
		}
		
		public static IMsgPack Parse(byte[] data, Type t){
			
			// t needs a public parameterless constructor and must implement IMsgPack, or this
			// throws.
			IMsgPack retVal = (IMsgPack)(Activator.CreateInstance(t));
			BoxingPacker unpacker = new BoxingPacker();
			retVal.Parse( (object[])unpacker.Unpack( data ) );
			return retVal;
		}
		
		/// <summary>
		/// Input must keep its one-byte flag header; TalroraNetCache.Update reads data without it.
		/// </summary>
		public static T UncompressAndParse<T>(byte[] data) where T : IMsgPack, new()
		{
			data = Uncompress(data);
			return Parse<T>(data);
		}
		
		public static IMsgPack UncompressAndParse(byte[] data, Type t) 
		{
			data = Uncompress(data);
			return Parse(data, t);
		}
	}
	
	/// <summary>
	/// モバイル課金
	///  クラスコード：タブレット/Android＆データ同期流動ステータス.公開ショップ情報（リスト）
	///  Classes: t_mb_shop
	/// </summary>
	public class roc_android_shop_list : IMsgPack
	{
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			class_code			= Convert.ToInt32(obj[ 0 ]);
			// Element 1 holds the item rows, each itself an array in field order.
			roc_android_shop_info = MsgPackHelper.ParseArrayList<android_shop_info>(obj[ 1 ] as object[]);
		}
		
		/// <summary>
		/// クラスコード
		/// 
		/// クラスコードの詳細は、トップのディレクトリの「client_class_code.csv」を参照
		///   
		/// タブレットクラスコード
		///   1501：ANDROID公開ショップ情報（オブジェクトリスト）
		/// 
		/// </summary>
		
		public int class_code;
		/// <summary>
		/// アイテム一覧
		/// </summary>
		
		public android_shop_info[] roc_android_shop_info;
		
	}
	
	/// <summary>
	/// アイテム情報
	///  クラスコード：タブレット・Android＆データ同期流動ステータス.公開ショップ情報（オブジェクトリスト）
	///  Classes: android_shop_info
	/// </summary>
	public class android_shop_info : IMsgPack
	{
		/// <summary>
		/// アイテムテンプレートID
		///   アイテムマスターのキー
		/// </summary>
		
		public uint item_template_id;
		/// <summary>
		/// プロダクトID　
		/// </summary>
		
		public string product_id;
		/// <summary>
		/// このアイテムと引き換えに
		/// 古代のチケットを、このチケット数だけ削除する
		/// </summary>
		
		public uint ticket;
		/// <summary>
		/// 発売日
		/// </summary>
		
		public long start_time;
		/// <summary>
		/// 発売終了日
		/// </summary>
		
		public long end_time;
		/// <summary>
		/// 抽選　０：抽選以外　１：抽選（GASHAコマンド使用）
		/// </summary>
		
		public byte draw_flag;
		/// <summary>
		/// 新着フラグ　０：通常　１：新着
		/// </summary>
		
		public byte new_arrived;
		/// <summary>
		/// 販売フラグ　０：非販売　１：販売中
		/// </summary>
		
		public byte sale_flag;
		
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			item_template_id	= Convert.ToUInt32(obj[ 0 ]);
			// The product ID arrives as raw UTF-8 bytes, not as a MessagePack string; a non-byte[]
			// value makes GetString throw.
			product_id			= System.Text.Encoding.UTF8.GetString(obj[ 1 ] as byte[]);
			ticket				= Convert.ToUInt32(obj[ 2 ]);
			start_time			= Convert.ToInt64(obj[ 3 ]);
			end_time			= Convert.ToInt64(obj[ 4 ]);
			// Convert.ToByte throws if a flag value is outside 0 to 255.
			draw_flag			= Convert.ToByte(obj[ 5 ]);
			new_arrived			= Convert.ToByte(obj[ 6 ]);
			sale_flag			= Convert.ToByte(obj[ 7 ]);
			
		}
	}
	
	/// <summary>
	/// モバイル課金
	///  クラスコード：タブレット/iOS＆データ同期流動ステータス.公開ショップ情報（リスト）
	///  Classes: t_mb_shop
	/// </summary>
	public class roc_apple_shop_list : IMsgPack
	{
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			class_code			= Convert.ToInt32(obj[ 0 ]);
			roc_apple_shop_info = MsgPackHelper.ParseArrayList<apple_shop_info>(obj[ 1 ] as object[]);
		}
		
		/// <summary>
		/// クラスコード
		/// 
		/// クラスコードの詳細は、トップのディレクトリの「client_class_code.csv」を参照
		///   
		/// タブレットクラスコード
		///   1601：APPLE公開ショップ情報（オブジェクトリスト）
		/// 
		/// </summary>
		
		public int class_code;
		/// <summary>
		/// アイテム一覧
		/// </summary>
		
		public apple_shop_info[] roc_apple_shop_info;
		
	}
	
	/// <summary>
	/// アイテム情報
	///  クラスコード：タブレット・iOS＆データ同期流動ステータス.公開ショップ情報（オブジェクトリスト）
	///  Classes: apple_shop_info
	/// </summary>
	public class apple_shop_info : IMsgPack
	{
		/// <summary>
		/// アイテムテンプレートID
		///   アイテムマスターのキー
		/// </summary>
		
		public uint item_template_id;
		/// <summary>
		/// プロダクトID　
		/// </summary>
		
		public string apple_id;
		/// <summary>
		/// このアイテムと引き換えに
		/// 古代のチケットを、このチケット数だけ削除する
		/// </summary>
		
		public uint ticket;
		/// <summary>
		/// 発売日
		/// </summary>
		
		public long start_time;
		/// <summary>
		/// 発売終了日
		/// </summary>
		
		public long end_time;
		/// <summary>
		/// 抽選　０：抽選以外　１：抽選（GASHAコマンド使用）
		/// </summary>
		
		public byte draw_flag;
		/// <summary>
		/// 新着フラグ　０：通常　１：新着
		/// </summary>
		
		public byte new_arrived;
		/// <summary>
		/// 販売フラグ　０：非販売　１：販売中
		/// </summary>
		
		public byte sale_flag;
		
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			item_template_id	= Convert.ToUInt32(obj[ 0 ]);
			// Same layout as android_shop_info, with the store product ID in slot 1.
			apple_id			= System.Text.Encoding.UTF8.GetString(obj[ 1 ] as byte[]);
			ticket				= Convert.ToUInt32(obj[ 2 ]);
			start_time			= Convert.ToInt64(obj[ 3 ]);
			end_time			= Convert.ToInt64(obj[ 4 ]);
			draw_flag			= Convert.ToByte(obj[ 5 ]);
			new_arrived			= Convert.ToByte(obj[ 6 ]);
			sale_flag			= Convert.ToByte(obj[ 7 ]);
			
		}
	}
	
	public class roc_back_object_list : IMsgPack
	{
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			class_code				= Convert.ToInt32(obj[ 0 ]);
			roc_back_object_info	= MsgPackHelper.ParseArrayList<back_object_info>(obj[ 1 ] as object[]);
		}
		
		/// <summary>
		/// クラスコード
		/// 
		/// クラスコードの詳細は、トップのディレクトリの「client_class_code.csv」を参照
		///   
		/// 家具アイテム・サーバからクラスコード
		///   7401：アイテム情報（リスト）
		/// 
		/// </summary>
		
		public int class_code;
		/// <summary>
		/// アイテム情報
		/// </summary>
		
		public back_object_info[] roc_back_object_info;
		
	}
	
	public class back_object_info : IMsgPack
	{
		/// <summary>
		/// アイテムテンプレートID
		/// </summary>
		
		public uint item_template_id;
		/// <summary>
		/// アイテム数
		/// </summary>
		
		public int count;
		
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			item_template_id	= Convert.ToUInt32(obj[ 0 ]);
			// Count is signed, unlike the template ID, so a negative value parses without error.
			count				= Convert.ToInt32(obj[ 1 ]);
			
		}
	}
	
	public class roc_decoration_list : IMsgPack
	{
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			class_code				= Convert.ToInt32(obj[ 0 ]);
			roc_decoration_info		= MsgPackHelper.ParseArrayList<decoration_info>(obj[ 1 ] as object[]);
		}
		
		/// <summary>
		/// クラスコード
		/// 
		/// クラスコードの詳細は、トップのディレクトリの「client_class_code.csv」を参照
		///   
		/// 家具アイテム・サーバからクラスコード
		///   7402：家具情報（リスト）
		/// 
		/// </summary>
		
		public int class_code;
		/// <summary>
		/// 家具情報
		/// </summary>
		
		public decoration_info[] roc_decoration_info;
		
	}
	
	public class decoration_info : IMsgPack
	{
		/// <summary>
		/// アイテムテンプレートID
		/// </summary>
		
		public uint item_template_id;
		/// <summary>
		/// 配置方法
		/// 
		///   0：在庫　1：設置済み
		/// 
		/// </summary>
		
		public byte status;
		
		/// <summary>
		/// パック解除
		/// </summary>
		/// <param name="obj"></param>
		public void Parse(object[] obj)
		{
			item_template_id	= Convert.ToUInt32(obj[ 0 ]);
			status				= Convert.ToByte(obj[ 1 ]);
			
		}
	}
}
