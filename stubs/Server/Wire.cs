// Stand-in for the game servers' wire encodings: msgpack (old spec, raw strings), zlib, TripleDES, XOR mask, MD5 names.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ServerStandIn {

	static class Wire {

		/// <summary>
		/// Packs nested arrays (object[], lists, JArray; a JObject as the array of its values in key
		/// order), strings as raw, integers as msgpack ints. A string "0x..." in data is a hex integer.
		/// </summary>
		public static byte[] Pack(object o) {
			return new MsgPack.BoxingPacker().Pack(Plain(o));
		}

		/// <summary>Data values as the client's packer takes them: JSON tokens unwrapped, "0x..." strings as integers.</summary>
		static object Plain(object o) {
			switch (o) {
			case JValue v: return Plain(v.Value);
			case JObject jo: return jo.Properties().Select(p => Plain(p.Value)).ToArray();
			case string s: return IsHex(s) ? Num(s) : s;
			case IList list: return list.Cast<object>().Select(Plain).ToArray();
			default: return o;
			}
		}

		static bool IsHex(string s) {
			return s.StartsWith("0x", StringComparison.Ordinal) && s.Length > 2
				&& long.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _);
		}

		/// <summary>A number from data or a request: a JSON number, a "0x" hex string or a boxed integer.</summary>
		public static long Num(object o) {
			if (o is JValue v) o = v.Value;
			if (o is string s && IsHex(s)) return long.Parse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return Convert.ToInt64(o, CultureInfo.InvariantCulture);
		}

		/// <summary>TDES (the client's MCEncryptHelper, key "TDES_KEY") of zlib of msgpack: version.dat and master tables.</summary>
		public static byte[] Sealed(object o) {
			return MeldavelMC.Unity.IO.MCEncryptHelper.EncryptData("TDES_KEY", Ionic.Zlib.ZlibStream.CompressBuffer(Pack(o)));
		}

		/// <summary>The API body: every byte of zlib(msgpack) XORed with 0x9a (its own inverse).</summary>
		public static byte[] Masked(object o) {
			return Xor(Ionic.Zlib.ZlibStream.CompressBuffer(Pack(o)));
		}

		public static object Unmasked(byte[] body) {
			return Text(new MsgPack.BoxingPacker().Unpack(Ionic.Zlib.ZlibStream.UncompressBuffer(Xor((byte[])body.Clone()))));
		}

		/// <summary>Raw strings as text, inside arrays too.</summary>
		static object Text(object o) {
			switch (o) {
			case byte[] raw: return Encoding.UTF8.GetString(raw);
			case object[] items: return Array.ConvertAll(items, Text);
			default: return o;
			}
		}

		static byte[] Xor(byte[] data) {
			for (int i = 0; i < data.Length; i++) data[i] ^= 0x9a;
			return data;
		}

		/// <summary>As the client's MD5Hash: lower-case hex of bytes; names hash their UTF-16LE bytes.</summary>
		public static string Md5(byte[] data) {
			return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
		}

		public static string Md5Name(string name) {
			return Md5(Encoding.Unicode.GetBytes(name));
		}
	}
}
