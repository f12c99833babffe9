// Stand-in for the game's file hosts: version.dat, master tables, asset bundle lists and bundles.
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {

	static class Cdn {

		/// <summary>Bytes for a GET path on the game hosts, or null (404).</summary>
		public static byte[] Get(ServerState s, string path) {
			var seg = path.Trim('/').Split('/');
			lock (s) {
				if (path == "/data/common/version.dat") return Wire.Sealed(new object[] { s.Version });
				// /data/file/item/{version}/{table}
				if (seg.Length == 5 && seg[0] == "data" && seg[1] == "file" && seg[2] == "item") {
					if (seg[3] != s.GetVersion("item").ToString() || !s.Master.TryGetValue(seg[4], out var table)) return null;
					return Altered(s, seg[4], Wire.Sealed(table));
				}
				// /data/file/{map|gacha}/{version}/001/{filelist.dat | md5 name}
				if (seg.Length == 6 && seg[0] == "data" && seg[1] == "file" && seg[4] == "001" && (seg[2] == "map" || seg[2] == "gacha")) {
					if (seg[3] != s.GetVersion(seg[2]).ToString()) return null;
					return seg[5] == "filelist.dat" ? FileList(s, seg[2]) : Bundle(s, seg[2], seg[5], false);
				}
				// /streaming/{md5 "chara"}/{md5 name}: shipped with the app, so a missing name gets a blank placeholder.
				if (seg.Length == 3 && seg[0] == "streaming" && seg[1] == Wire.Md5Name("chara")) return Bundle(s, "chara", seg[2], true);
			}
			return null;
		}

		static byte[] FileList(ServerState s, string kind) {
			var list = new JObject();
			foreach (var b in s.Bundles[kind]) {
				var bytes = BundleBytes(b);
				list[Wire.Md5Name(b["name"] + ".dat")] = new JObject { ["FileSize"] = bytes.Length, ["Hash"] = Wire.Md5(bytes) };
			}
			return Encoding.UTF8.GetBytes(list.ToString(Formatting.None));
		}

		static byte[] Bundle(ServerState s, string kind, string md5, bool placeholder) {
			var b = s.Bundles[kind].FirstOrDefault(x => Wire.Md5Name(x["name"] + ".dat") == md5);
			if (b == null) return placeholder ? BundleBytes(new JObject { ["name"] = md5, ["children"] = new JArray() }) : null;
			return Altered(s, b["name"] + ".dat", BundleBytes(b));
		}

		/// <summary>The bytes, with the last one flipped when the name is in CorruptBundles.</summary>
		static byte[] Altered(ServerState s, string name, byte[] bytes) {
			if (s.CorruptBundles.Contains(name)) bytes[bytes.Length - 1] ^= 0xff;
			return bytes;
		}

		/// <summary>Contract bundle format: "UNITYBUNDLE\n" + {"name":..., "children":["Path/To/Child", ...]}.</summary>
		static byte[] BundleBytes(JToken b) {
			var json = new JObject { ["name"] = b["name"], ["children"] = b["children"] ?? new JArray() };
			return Encoding.UTF8.GetBytes("UNITYBUNDLE\n" + json.ToString(Formatting.None));
		}
	}
}
