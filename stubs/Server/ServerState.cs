// Stand-in for the game servers' storage: the one player, master tables, versions and what the hosts saw, loaded from Server/data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {

	/// <summary>
	/// Mutable state behind every reply, read fresh from the data files at each GameServer.Start
	/// (nothing is written back). Members other than the data are test hooks.
	/// </summary>
	public class ServerState {

		internal readonly JObject Player, Version, Bundles, Graph;
		internal readonly JArray AndroidShop;
		internal readonly Dictionary<string, JArray> Master = new Dictionary<string, JArray>();
		/// <summary>Receipt id -> item_template_id of the pack, from RequestAndroidPaymentStart.</summary>
		internal readonly Dictionary<string, long> Receipts = new Dictionary<string, long>();
		internal int ReceiptCount;

		internal ServerState(string dir) {
			Player = Load<JObject>(Path.Combine(dir, "player.json"));
			Version = Load<JObject>(Path.Combine(dir, "version.json"));
			Bundles = Load<JObject>(Path.Combine(dir, "bundles.json"));
			Graph = Load<JObject>(Path.Combine(dir, "graph.json"));
			AndroidShop = Load<JArray>(Path.Combine(dir, "android_shop.json"));
			foreach (var file in Directory.GetFiles(Path.Combine(dir, "master"), "*.json")) {
				Master[Path.GetFileNameWithoutExtension(file)] = Load<JArray>(file);
			}
			foreach (var p in ((JObject)Graph["tokens"]).Properties()) FacebookTokens[p.Name] = (string)p.Value;
		}

		static T Load<T>(string path) where T : JToken {
			return (T)JToken.Parse(File.ReadAllText(path), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
		}

		JObject Info { get { return (JObject)Player["player_info"]; } }

		/// <summary>Fixed clock in unix seconds; null = real time.</summary>
		public long? Clock { get; set; }
		public long Now { get { return Clock ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		public uint PlayerId { get { return (uint)Wire.Num(Info["player_id"]); } }
		/// <summary>0 until the first Login; each Login makes a new one.</summary>
		public int SessionId { get; internal set; }

		public long Money {
			get { return Wire.Num(Info["money"]); }
			set { Info["money"] = value; }
		}

		public long Tickets {
			get { return Wire.Num(Info["total_ticket"]); }
			set { Info["total_ticket"] = value; }
		}

		/// <summary>Town experience; the level follows from tm_town_levelup_info.</summary>
		public long Experience {
			get { return Wire.Num(Player["town_info"]["experience"]); }
			set { Player["town_info"]["experience"] = value; }
		}

		public short Level { get { return LevelOf(Experience); } }

		/// <summary>As tm_town_levelup_info.GetLevel: row 0 is skipped, the last reached row wins.</summary>
		internal short LevelOf(long exp) {
			long lv = 1;
			var rows = Master["tm_town_levelup_info"];
			for (int i = 1; i < rows.Count; i++) {
				if (exp >= Wire.Num(rows[i][1])) lv = Wire.Num(rows[i][0]);
			}
			return (short)lv;
		}

		/// <summary>As tm_town_levelup_info.GetExp: the threshold of a level (the top one for higher levels).</summary>
		internal long ExpOf(long lv) {
			long exp = 0;
			var rows = Master["tm_town_levelup_info"];
			for (int i = 1; i < rows.Count; i++) {
				if (lv >= Wire.Num(rows[i][0])) exp = Wire.Num(rows[i][1]);
			}
			return exp;
		}

		/// <summary>
		/// A player list no command sends ("present_list", ...) packed as a reply entry
		/// [class code, rows]: the msgpack bytes the client's MsgPackHelper.Parse reads.
		/// </summary>
		public byte[] PackList(int classCode, string list) {
			lock (this) return Wire.Pack(new object[] { classCode, Player[list] });
		}

		/// <summary>Version of a kind as in version.dat ("item", "map", "gacha", ...).</summary>
		public int GetVersion(string kind) { return (int)Wire.Num(Version[kind]); }
		public void SetVersion(string kind, int version) { Version[kind] = version; }
		public void BumpVersion(string kind) { SetVersion(kind, GetVersion(kind) + 1); }

		/// <summary>Receipts PAYMENT_END_ANDROID has credited.</summary>
		public HashSet<string> CreditedReceipts { get; } = new HashSet<string>();
		/// <summary>API commands served, by contract name ("Login", ...; "Unknown(id)").</summary>
		public List<string> Commands { get; } = new List<string>();
		/// <summary>Logical bundle names ("Thm_Building_Atlas.dat", the hash check fails) and master table names ("tm_quest_list", unreadable) served with altered bytes.</summary>
		public HashSet<string> CorruptBundles { get; } = new HashSet<string>();
		/// <summary>Query parameters of each analytics hit.</summary>
		public List<Dictionary<string, string>> AnalyticsHits { get; } = new List<Dictionary<string, string>>();
		/// <summary>Graph access tokens -> user id (from graph.json).</summary>
		public Dictionary<string, string> FacebookTokens { get; } = new Dictionary<string, string>();
		public List<GraphPost> GraphPosts { get; } = new List<GraphPost>();
	}

	/// <summary>One POST to the Graph stand-in: path, text fields, file parts.</summary>
	public class GraphPost {
		public string Id, Path, UserId;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	}
}
