// Stand-in for MsgPack-CLI's BoxingPacker, over the MessagePack package's reader and writer.
using System;
using System.Buffers;
using System.Collections;
using MessagePack;

namespace MsgPack
{
	/// <summary>Packs and unpacks boxed values: arrays as object[], raw/str/bin as byte[], integers as int, long or ulong.</summary>
	public class BoxingPacker
	{
		public object Unpack(byte[] data) {
			var reader = new MessagePackReader(data);
			return Read(ref reader);
		}

		public byte[] Pack(object o) {
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer) { OldSpec = true };
			Write(ref writer, o);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		static object Read(ref MessagePackReader r) {
			switch (r.NextMessagePackType) {
			case MessagePackType.Nil:
				r.ReadNil();
				return null;
			case MessagePackType.Boolean:
				return r.ReadBoolean();
			case MessagePackType.Integer:
				if (r.NextCode == MessagePackCode.UInt64) {
					ulong u = r.ReadUInt64();
					if (u <= int.MaxValue) return (int)u;
					if (u <= long.MaxValue) return (long)u;
					return u;
				}
				long v = r.ReadInt64();
				if (v >= int.MinValue && v <= int.MaxValue) return (int)v;
				return v;
			case MessagePackType.Float:
				if (r.NextCode == MessagePackCode.Float32) return r.ReadSingle();
				return r.ReadDouble();
			case MessagePackType.String:
				return r.ReadStringSequence().Value.ToArray();
			case MessagePackType.Binary:
				return r.ReadBytes().Value.ToArray();
			case MessagePackType.Array:
				var a = new object[r.ReadArrayHeader()];
				for (int i = 0; i < a.Length; i++) a[i] = Read(ref r);
				return a;
			default:
				throw new NotSupportedException("msgpack type " + r.NextMessagePackType);
			}
		}

		static void Write(ref MessagePackWriter w, object o) {
			switch (o) {
			case null: w.WriteNil(); break;
			case bool b: w.Write(b); break;
			case string s: w.Write(s); break;
			case byte[] bytes: w.Write(bytes); break;
			case float f: w.Write(f); break;
			case double d: w.Write(d); break;
			case ulong u: w.Write(u); break;
			case IList list:
				w.WriteArrayHeader(list.Count);
				foreach (var item in list) Write(ref w, item);
				break;
			default: w.Write(Convert.ToInt64(o)); break;
			}
		}
	}
}

namespace MsgPack.Serialization
{
	/// <summary>Only makes the namespace exist for the callers' using line.</summary>
	internal static class NamespaceMarker { }
}
