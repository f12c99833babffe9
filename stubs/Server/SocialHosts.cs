// Stand-in for the Facebook Graph API (graph.facebook.com) and Google Analytics collection (www.google-analytics.com).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {

	static class SocialHosts {

		/// <summary>Records the hit's query parameters; answers a tiny body.</summary>
		public static byte[] Analytics(ServerState s, Uri uri) {
			lock (s) s.AnalyticsHits.Add(Query(uri.Query.TrimStart('?')));
			return Encoding.ASCII.GetBytes("ok");
		}

		/// <summary>
		/// GET {me|id} (user fields, "fields" filters) and {me|id}/friends; POST {me|id}/{edge}
		/// (form or multipart) stores the post. Status and JSON body.
		/// </summary>
		public static (int, byte[]) Graph(ServerState s, string method, Uri uri, string contentType, byte[] body) {
			var post = new GraphPost { Path = uri.AbsolutePath.Trim('/') };
			var query = Query(uri.Query.TrimStart('?'));
			if (method == "POST") {
				if (contentType != null && contentType.Contains("boundary=")) {
					if (!Multipart(body, contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"'), post)) {
						return (400, Encoding.UTF8.GetBytes("Multipart body without its closing boundary."));
					}
				} else {
					post.Fields = Query(Encoding.UTF8.GetString(body));
				}
				query = post.Fields;
			}
			lock (s) {
				query.TryGetValue("access_token", out var token);
				if (token == null || !s.FacebookTokens.TryGetValue(token, out var me)) {
					return Fail(190, "OAuthException", "Invalid OAuth access token.");
				}
				var seg = post.Path.Split('/');
				var user = User(s, seg[0] == "me" ? me : seg[0]);
				if (user == null || seg.Length > 2 || (method == "GET" && seg.Length == 2 && seg[1] != "friends")) {
					return Fail(100, "GraphMethodException", "Unsupported " + method.ToLowerInvariant() + " request.");
				}
				JObject reply;
				if (method == "POST") {
					if (seg.Length != 2) return Fail(100, "GraphMethodException", "Unsupported post request.");
					post.UserId = (string)user["id"];
					post.Id = post.UserId + "_" + (s.GraphPosts.Count + 1);
					s.GraphPosts.Add(post);
					reply = new JObject { ["id"] = post.Id };
				} else if (seg.Length == 2) {
					reply = new JObject { ["data"] = new JArray(user["friends"].Select(id => Public(User(s, (string)id), null))) };
				} else {
					query.TryGetValue("fields", out var fields);
					reply = Public(user, fields);
				}
				return (200, Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
			}
		}

		static JObject User(ServerState s, string id) {
			return (JObject)s.Graph["users"].FirstOrDefault(u => (string)u["id"] == id);
		}

		/// <summary>The user without its friend list; with fields, only id and those named.</summary>
		static JObject Public(JObject user, string fields) {
			var names = fields == null ? null : fields.Split(',');
			var o = new JObject();
			foreach (var p in user.Properties()) {
				if (p.Name != "friends" && (names == null || p.Name == "id" || names.Contains(p.Name))) o[p.Name] = p.Value;
			}
			return o;
		}

		/// <summary>An error object with status 200: the client keeps no body of a failed request and reads "error" from a good one.</summary>
		static (int, byte[]) Fail(int code, string type, string message) {
			var e = new JObject { ["error"] = new JObject { ["message"] = message, ["type"] = type, ["code"] = code } };
			return (200, Encoding.UTF8.GetBytes(e.ToString(Formatting.None)));
		}

		static Dictionary<string, string> Query(string q) {
			var d = new Dictionary<string, string>();
			foreach (var pair in q.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
				d[Unescape(k)] = Unescape(v);
			}
			return d;
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		/// <summary>Parts split at "--boundary": name="x" parts are text fields, filename="x" parts files; false without the closing "--boundary--".</summary>
		static bool Multipart(byte[] body, string boundary, GraphPost post) {
			var text = Encoding.Latin1.GetString(body);
			if (!text.Contains("\r\n--" + boundary + "--")) return false;
			foreach (var part in text.Split("--" + boundary)) {
				int head = part.IndexOf("\r\n\r\n");
				if (head < 0) continue;
				var headers = part.Substring(0, head);
				var value = part.Substring(head + 4);
				if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
				var file = Attr(headers, "filename");
				if (file != null) post.Files[file] = Encoding.Latin1.GetBytes(value);
				else if (Attr(headers, "name") is string name) post.Fields[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
			}
			return true;
		}

		static string Attr(string headers, string attr) {
			int i = headers.IndexOf(" " + attr + "=\"");
			if (i < 0) i = headers.IndexOf(";" + attr + "=\"");
			if (i < 0) return null;
			i += attr.Length + 3;
			return headers.Substring(i, headers.IndexOf('"', i) - i);
		}
	}
}
