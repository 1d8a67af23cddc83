using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace TELRELIN.Network
{
	/// <summary>
	/// Base of every message between the client and its servers.
	/// Wire layout of Data, little-endian, the same for every message:
	///   int32 ID (ProtocolID), then each public instance field, base class fields first,
	///   each class's fields in declaration order (MetadataToken):
	///   bool 1 byte (0/1); byte/sbyte/short/ushort/int/uint/long/ulong/char their own size;
	///   float/double IEEE; enum as its underlying type; DateTime int64 ticks;
	///   string int32 UTF-8 byte length (-1 = null) + bytes;
	///   T[] and List&lt;T&gt; int32 count (-1 = null) + the elements;
	///   any other class (a record) 1 byte present flag (0 = null) + its fields the same way.
	/// Fields marked [NonSerialized] are not sent.
	/// </summary>
	public class ProtocolBase
	{
		public ProtocolID ID { get; set; }
		public byte[] Data { get; set; }

		public ProtocolBase()
		{
		}

		public ProtocolBase(ProtocolID id)
		{
			ID = id;
		}

		/// <summary>Serialises ID and fields into Data.</summary>
		public void Pack()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8))
			{
				w.Write((int)ID);
				WriteFields(w, this);
				w.Flush();
				Data = ms.ToArray();
			}
		}

		/// <summary>Reads ID and fields back from what Pack wrote.</summary>
		public void Unpack(byte[] data)
		{
			Data = data;
			using (BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
			{
				ID = (ProtocolID)r.ReadInt32();
				ReadFields(r, this);
			}
		}

		public static ProtocolID UnpackProtocolID(byte[] data)
		{
			if (data == null || data.Length < 4)
				return (ProtocolID)0;
			return (ProtocolID)(data[0] | data[1] << 8 | data[2] << 16 | data[3] << 24);
		}

		/// <summary>"v1,v2,..." of an array (BattleWnd keeps its battle orders so in PlayerPrefs).</summary>
		public static string ArrayToString<T>(T[] array)
		{
			return array == null ? string.Empty : string.Join(",", array.Select(x => Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)));
		}

		/// <summary>Reads what ArrayToString wrote; consumes text. False when it is not such a list.</summary>
		public static bool ParseArray<T>(ref string text, ref T[] value)
		{
			try
			{
				string[] parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				T[] result = new T[parts.Length];
				for (int i = 0; i < parts.Length; i++)
					result[i] = (T)Convert.ChangeType(parts[i].Trim(), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
				value = result;
				text = string.Empty;
				return true;
			}
			catch (FormatException) { return false; }
			catch (OverflowException) { return false; }
		}

		// ---- ID to class tables: every C2M_/C2A_/CMD_ class is a request, every M2C_/A2C_ class a reply,
		// each keyed by the ID its constructor sets (a subclass sharing its base's ID does not replace it).
		static Dictionary<ProtocolID, Type> s_Requests;
		static Dictionary<ProtocolID, Type> s_Replies;

		static void BuildTables()
		{
			if (s_Requests != null)
				return;
			Dictionary<ProtocolID, Type> req = new Dictionary<ProtocolID, Type>();
			Dictionary<ProtocolID, Type> rep = new Dictionary<ProtocolID, Type>();
			IEnumerable<Type> types = typeof(ProtocolBase).Assembly.GetTypes()
				.Where(t => t.IsClass && !t.IsAbstract && typeof(ProtocolBase).IsAssignableFrom(t) && t != typeof(ProtocolBase) && t.GetConstructor(Type.EmptyTypes) != null)
				.OrderBy(t => Depth(t)).ThenBy(t => t.Name, StringComparer.Ordinal);
			foreach (Type t in types)
			{
				Dictionary<ProtocolID, Type> table;
				if (t.Name.StartsWith("C2M_") || t.Name.StartsWith("C2A_") || t.Name.StartsWith("CMD_"))
					table = req;
				else if (t.Name.StartsWith("M2C_") || t.Name.StartsWith("A2C_"))
					table = rep;
				else
					continue;
				ProtocolBase p = (ProtocolBase)Activator.CreateInstance(t);
				if (!table.ContainsKey(p.ID))
					table[p.ID] = t;
			}
			s_Replies = rep;
			s_Requests = req;
		}

		static int Depth(Type t)
		{
			int d = 0;
			for (; t != null; t = t.BaseType)
				d++;
			return d;
		}

		/// <summary>A new request message (C2M_/C2A_/CMD_) for the ID, or null. The server side unpacks into it.</summary>
		public static ProtocolBase Create(ProtocolID id)
		{
			BuildTables();
			Type t;
			return s_Requests.TryGetValue(id, out t) ? (ProtocolBase)Activator.CreateInstance(t) : null;
		}

		/// <summary>A new reply message (M2C_/A2C_) for the ID, or null.</summary>
		public static ProtocolBase CreateReply(ProtocolID id)
		{
			BuildTables();
			Type t;
			return s_Replies.TryGetValue(id, out t) ? (ProtocolBase)Activator.CreateInstance(t) : null;
		}

		// ---- the layout, by reflection
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] GetFields(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] fields;
				if (s_Fields.TryGetValue(type, out fields))
					return fields;
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(ProtocolBase) && t != typeof(object); t = t.BaseType)
					chain.Insert(0, t);
				List<FieldInfo> list = new List<FieldInfo>();
				foreach (Type t in chain)
					list.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
						.OrderBy(f => f.MetadataToken));
				fields = list.ToArray();
				s_Fields[type] = fields;
				return fields;
			}
		}

		static void WriteFields(BinaryWriter w, object obj)
		{
			foreach (FieldInfo f in GetFields(obj.GetType()))
				WriteValue(w, f.FieldType, f.GetValue(obj));
		}

		static void ReadFields(BinaryReader r, object obj)
		{
			foreach (FieldInfo f in GetFields(obj.GetType()))
				f.SetValue(obj, ReadValue(r, f.FieldType));
		}

		static Type ElementType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return type.GetGenericArguments()[0];
			return null;
		}

		static void WriteValue(BinaryWriter w, Type type, object value)
		{
			if (type.IsEnum)
				type = Enum.GetUnderlyingType(type);
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean: w.Write((bool)value); return;
			case TypeCode.Byte: w.Write(Convert.ToByte(value)); return;
			case TypeCode.SByte: w.Write(Convert.ToSByte(value)); return;
			case TypeCode.Int16: w.Write(Convert.ToInt16(value)); return;
			case TypeCode.UInt16: w.Write(Convert.ToUInt16(value)); return;
			case TypeCode.Char: w.Write((ushort)(char)value); return;
			case TypeCode.Int32: w.Write(Convert.ToInt32(value)); return;
			case TypeCode.UInt32: w.Write(Convert.ToUInt32(value)); return;
			case TypeCode.Int64: w.Write(Convert.ToInt64(value)); return;
			case TypeCode.UInt64: w.Write(Convert.ToUInt64(value)); return;
			case TypeCode.Single: w.Write((float)value); return;
			case TypeCode.Double: w.Write((double)value); return;
			case TypeCode.Decimal: w.Write((decimal)value); return;
			case TypeCode.DateTime: w.Write(((DateTime)value).Ticks); return;
			case TypeCode.String:
				if (value == null)
				{
					w.Write(-1);
				}
				else
				{
					byte[] bytes = Encoding.UTF8.GetBytes((string)value);
					w.Write(bytes.Length);
					w.Write(bytes);
				}
				return;
			}
			Type elem = ElementType(type);
			if (elem != null)
			{
				IList list = (IList)value;
				if (list == null)
				{
					w.Write(-1);
					return;
				}
				w.Write(list.Count);
				foreach (object o in list)
					WriteValue(w, elem, o);
				return;
			}
			if (type.IsValueType)
			{
				WriteFields(w, value);
				return;
			}
			if (value == null)
			{
				w.Write((byte)0);
				return;
			}
			w.Write((byte)1);
			WriteFields(w, value);
		}

		static object ReadValue(BinaryReader r, Type type)
		{
			Type t = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
			object v;
			switch (Type.GetTypeCode(t))
			{
			case TypeCode.Boolean: return r.ReadBoolean();
			case TypeCode.Byte: v = r.ReadByte(); break;
			case TypeCode.SByte: v = r.ReadSByte(); break;
			case TypeCode.Int16: v = r.ReadInt16(); break;
			case TypeCode.UInt16: v = r.ReadUInt16(); break;
			case TypeCode.Char: return (char)r.ReadUInt16();
			case TypeCode.Int32: v = r.ReadInt32(); break;
			case TypeCode.UInt32: v = r.ReadUInt32(); break;
			case TypeCode.Int64: v = r.ReadInt64(); break;
			case TypeCode.UInt64: v = r.ReadUInt64(); break;
			case TypeCode.Single: return r.ReadSingle();
			case TypeCode.Double: return r.ReadDouble();
			case TypeCode.Decimal: return r.ReadDecimal();
			case TypeCode.DateTime: return new DateTime(r.ReadInt64());
			case TypeCode.String:
				{
					int len = r.ReadInt32();
					if (len < 0)
						return null;
					return Encoding.UTF8.GetString(r.ReadBytes(len));
				}
			default: v = null; break;
			}
			if (v != null)
				return type.IsEnum ? Enum.ToObject(type, v) : v;

			Type elem = ElementType(type);
			if (elem != null)
			{
				int count = r.ReadInt32();
				if (count < 0)
					return null;
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(elem, count);
					for (int i = 0; i < count; i++)
						array.SetValue(ReadValue(r, elem), i);
					return array;
				}
				IList list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
					list.Add(ReadValue(r, elem));
				return list;
			}
			if (type.IsValueType)
			{
				object s = Activator.CreateInstance(type);
				ReadFields(r, s);
				return s;
			}
			if (r.ReadByte() == 0)
				return null;
			object o = Activator.CreateInstance(type, true);
			ReadFields(r, o);
			return o;
		}
	}

	/// <summary>Task message IDs the network task handles.</summary>
	public enum MessageID
	{
		MessageHandle_SendPacket = 1,	// Param: the ProtocolBase to send
	}

	/// <summary>Result of TcpEndPoint.SendProtocol.</summary>
	public enum NetworkError
	{
		SUCCESS = 0,
		DISCONNECTED,		// not connected
		BUFFER_OVERFLOW,	// the message is larger than a frame may be
		FATAL,				// the socket failed while writing
	}
}
