using System.Collections.Generic;
using System.Text;
using Talrora.Net;
using Talrora.Net.Cache;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Replies packed as the server packs them (msgpack, zlib, XOR 0x9a) read through TalroraNetCache.
/// </summary>
public class NetReplyTests
{
	static byte[] Raw(string s) { return Encoding.UTF8.GetBytes(s); }

	static byte[] Reply(params object[] entries)
	{
		// The first entry is the result header: result code, player ID, an unchecked field,
		// session ID and server time, which the first test reads back as 0, 7, 4242 and
		// 1700000000.
		var all = new List<object> { new object[] { 0, 7u, 0u, 4242, 1700000000 } };
		all.AddRange(entries);
		byte[] body = Ionic.Zlib.ZlibStream.CompressBuffer(new MsgPack.BoxingPacker().Pack(all.ToArray()));
		// The XOR is applied after compression and masks every byte, the zlib header included, so
		// the cache has to undo it before it can inflate.
		for (int i = 0; i < body.Length; ++i) body[i] ^= 0x9a;
		return body;
	}

	static Dictionary<ServerClassCode, IMsgPack> Decode(TalroraNetCommand cmd, byte[] reply)
	{
		// The cache is one shared instance, so it is cleared before each decode. The assembly
		// attribute stops tests from running in parallel against it.
		TalroraNetCache.SharedInstance.Clear();
		TalroraNetCache.SharedInstance.Update(cmd, reply);
		return TalroraNetCache.SharedInstance.Get(cmd);
	}

	[Fact]
	public void ReplyEntriesGoIntoTheirClasses()
	{
		var result = Decode(TalroraNetCommand.GetAndroidShopList, Reply(
			new object[] { 1501, new object[] {
				new object[] { 0x00210001u, Raw("ticket_10"), 10u, 0L, 6L, 0, 1, 1 },
				new object[] { 0x00210002u, Raw("ticket_50"), 50u, 0L, 0L, 0, 0, 1 } } },
			new object[] { 1002, 12, 1500u, 1200u, 1800u, 5 },
			new object[] { 1503, 60u, 50 }));

		var header = TalroraNetCache.SharedInstance.ResultBase;
		Assert.Equal((0, 7u, 4242, 1700000000), (header.ResultCode, header.PlayerID, header.NewSessionID, header.ServerTime));
		var shop = (roc_android_shop_list)result[ServerClassCode.roc_android_shop_list];
		Assert.Equal(new[] { "ticket_10", "ticket_50" }, new[] { shop.roc_android_shop_info[0].product_id, shop.roc_android_shop_info[1].product_id });
		Assert.Equal(6L, shop.roc_android_shop_info[0].end_time);
		Assert.Equal(50u, shop.roc_android_shop_info[1].ticket);
		var town = (roc_town_info)result[ServerClassCode.roc_town_info];
		Assert.Equal((12, 1500u, 1800u, 5), ((int)town.level, town.experience, town.next_exp, town.sizeup_flag));
		Assert.Equal(50, ((roc_ticket_info)result[ServerClassCode.roc_ticket_info]).add_ticket);
	}

	[Fact]
	public void UnknownClassCodeIsSkipped()
	{
		// Code 9999 maps to no class. Only that entry is dropped, and the rest of the reply still
		// decodes.
		var result = Decode(TalroraNetCommand.RequestAndroidPaymentStart, Reply(
			new object[] { 9999, 1, 2 },
			new object[] { 1502, Raw("receipt-1") }));

		Assert.Single(result);
		Assert.Equal("receipt-1", ((roc_payment_android_start)result[ServerClassCode.roc_payment_android_start]).talrora_receipt_id);
	}

	[Fact]
	public void RepeatedClassCodeKeepsTheFirst()
	{
		var result = Decode(TalroraNetCommand.PAYMENT_END_ANDROID, Reply(
			new object[] { 1503, 10u, 10 },
			new object[] { 1503, 20u, 20 }));

		Assert.Equal(10, ((roc_ticket_info)result[ServerClassCode.roc_ticket_info]).add_ticket);
		// Get keeps the first object for a repeated code, while GetFull still counts both entries.
		Assert.Equal(2, TalroraNetCache.SharedInstance.GetFull(TalroraNetCommand.PAYMENT_END_ANDROID).Count);
	}
}
