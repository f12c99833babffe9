// Stand-in for the game's API server: POST /api commands answered from the player state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {

	static class GameApi {

		const int Success = 0, Error = 1, InvalidSession = 2, BillingEstablished = 2101;
		const long MoneyMax = 99999999;
		static readonly string[] Names = { null, "Login", "GetAndroidShopList", "RequestPaymentChange",
			"RequestTapRewardQuaryInfo", "RequestAndroidPaymentStart", "PAYMENT_END_ANDROID" };

		/// <summary>
		/// Request [command, api version, player id, session id, fields...]; reply
		/// [[result, player id, target player id, session id, server time], entries...].
		/// </summary>
		public static byte[] Handle(ServerState s, byte[] body) {
			var req = (object[])Wire.Unmasked(body);
			int cmd = (int)Wire.Num(req[0]);
			var entries = new List<object>();
			lock (s) {
				bool known = cmd > 0 && cmd < Names.Length;
				s.Commands.Add(known ? Names[cmd] : "Unknown(" + cmd + ")");
				// The header echoes the caller's player and session; a Login gives the player's and a new session.
				long player = Wire.Num(req[2]);
				int session = (int)Wire.Num(req[3]), code;
				if (!known) {
					code = Error;
				} else if (cmd == 1) {
					code = Login(s, (uint)player, entries);
					if (code == Success) (player, session) = (s.PlayerId, s.SessionId);
				} else if (player != s.PlayerId || session != s.SessionId || s.SessionId == 0) {
					code = InvalidSession;
				} else {
					code = Run(s, cmd, req, entries);
				}
				var reply = new List<object> { new object[] { code, player, 0, session, s.Now } };
				reply.AddRange(entries);
				return Wire.Masked(reply);
			}
		}

		static int Run(ServerState s, int cmd, object[] req, List<object> entries) {
			switch (cmd) {
			case 2:
				entries.Add(new object[] { 1501, s.AndroidShop });
				return Success;
			case 3: return PaymentChange(s, req);
			case 4: return Success;
			case 5: {
					long id = Wire.Num(req[4]);
					if (ShopRow(s, id) == null) return Error;
					string receipt = "TR" + s.PlayerId + "-" + s.Now + "-" + (++s.ReceiptCount);
					s.Receipts[receipt] = id;
					entries.Add(new object[] { 1502, receipt });
					return Success;
				}
			default: return PaymentEnd(s, req, entries);
			}
		}

		/// <summary>A new session; Login answers the whole player (contract "Login reply entries").</summary>
		static int Login(ServerState s, uint playerId, List<object> entries) {
			if (playerId != 0 && playerId != s.PlayerId) return Error;
			s.SessionId = Random.Shared.Next(1, int.MaxValue);
			var p = s.Player;
			var total = (JObject)p["total_info"];
			total["login_count"] = Wire.Num(total["login_count"]) + 1;
			short level = s.Level;
			var info = (JObject)p["player_info"].DeepClone();
			info["town_level"] = level;
			entries.Add(Entry(1001, info.Values()));
			entries.Add(new object[] { 1002, level, s.Experience, s.ExpOf(level), s.ExpOf(level + 1), p["town_info"]["sizeup_flag"] });
			entries.Add(Entry(1003, total.Values()));
			string[] lists = { "quest_list", "friend_list", "picture_book_list", "house_list", "object_list",
				"planter_list", "decoration_list", "back_object_list", "puzzle_list" };
			int[] codes = { 1004, 1005, 1006, 7403, 7404, 7405, 7402, 7401, 7406 };
			for (int i = 0; i < lists.Length; i++) entries.Add(new object[] { codes[i], p[lists[i]] });
			return Success;
		}

		static object[] Entry(int classCode, IEnumerable<JToken> values) {
			return new object[] { classCode }.Concat(values).ToArray();
		}

		static JToken ShopRow(ServerState s, long id) {
			return s.AndroidShop.FirstOrDefault(r => Wire.Num(r[0]) == id);
		}

		/// <summary>Tickets -> coins by tm_change_money_list (payment tickets for money coins), signed as the async queue signs.</summary>
		static int PaymentChange(ServerState s, object[] req) {
			if (req.Length < 7) return Error;
			long id = Wire.Num(req[4]), time = Wire.Num(req[5]);
			if (req[6] as string != Wire.Md5Name("ASYNC_REQ_KEY:" + Wire.Num(req[2]) + ":" + time)) return Error;
			var row = s.Master["tm_change_money_list"].FirstOrDefault(r => Wire.Num(r[0]) == id);
			if (row == null) return Error;
			long payment = Wire.Num(row[3]), amount = Wire.Num(row[7]);
			if (s.Tickets < payment || s.Money + amount > MoneyMax) return Error;
			s.Tickets -= payment;
			s.Money += amount;
			return Success;
		}

		/// <summary>Fields productId, signed_data, signature, talrora_receipt_id; credits a started receipt once.</summary>
		static int PaymentEnd(ServerState s, object[] req, List<object> entries) {
			if (req.Length < 8 || !(req[7] is string receipt) || !s.Receipts.TryGetValue(receipt, out long id)) return Error;
			if (s.CreditedReceipts.Contains(receipt)) return BillingEstablished;
			var row = ShopRow(s, id);
			if ((string)row[1] != req[4] as string) return Error;
			long add = Wire.Num(row[2]);
			s.Tickets += add;
			s.CreditedReceipts.Add(receipt);
			entries.Add(new object[] { 1503, s.Tickets, add });
			return Success;
		}
	}
}
