using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;

namespace TELRELIN.GameData
{
	/// <summary>
	/// Loads the setting tables.
	/// File format (one XML document, one or more tables):
	///   &lt;tables&gt;&lt;table name="_HERODATA_"&gt;&lt;row id="1" pName="..." cMaxRank="5"/&gt;...&lt;/table&gt;...&lt;/tables&gt;
	/// Each attribute of a row sets the row's public field of that name. Arrays of numbers are
	/// comma separated ("1,2,3"), arrays of strings are separated by '|', 2D number arrays use ';'
	/// between rows ("100,100,0;1,2,0"), enums take their name or number, bools "true"/"false"/1/0.
	/// Loading a table replaces all its rows.
	/// Settings on the server: url + "setting.xml" (every table except the string table, which
	/// ships with the client as Resources/setting/string.xml). MD5 is the lowercase hex MD5 of
	/// the bytes of setting.xml as downloaded.
	/// </summary>
	public static class _GAMEDATA_
	{
		public const string SETTING_FILE = "setting.xml";
		public const string UNKNOWN_VERSION = "Unknown Version.";

		static volatile string m_MD5 = string.Empty;
		/// <summary>string.Empty until the settings are loaded, then their MD5, or "Unknown Version." when they could not be loaded.</summary>
		public static string MD5 { get { return m_MD5; } set { m_MD5 = value; } }

		/// <summary>Bumped each time tables are installed, so helpers rebuild their indexes.</summary>
		internal static int Version;
		internal static readonly object SyncRoot = new object();

		public enum StoryType : byte
		{
			MAIN = 1,
			SIDE = 2,
			HERO = 3,
		}

		/// <summary>Parses one XML document of tables, installs every table in it and returns the names of the tables loaded.</summary>
		public static List<string> LoadData(XmlTextReader reader)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);
			List<KeyValuePair<Type, List<object>>> tables = new List<KeyValuePair<Type, List<object>>>();
			foreach (XmlNode node in doc.DocumentElement.SelectNodes("table"))
			{
				string name = node.Attributes["name"] != null ? node.Attributes["name"].Value : string.Empty;
				Type rowType = typeof(_GAMEDATA_).Assembly.GetType(typeof(_GAMEDATA_).Namespace + "." + name);
				if (rowType == null || FindTableType(rowType) == null)
					throw new InvalidDataException("Unknown setting table: " + name);
				List<object> rows = new List<object>();
				foreach (XmlNode rowNode in node.SelectNodes("row"))
					rows.Add(ParseRow(rowType, rowNode));
				tables.Add(new KeyValuePair<Type, List<object>>(rowType, rows));
			}
			List<string> names = new List<string>();
			lock (SyncRoot)
			{
				foreach (KeyValuePair<Type, List<object>> table in tables)
				{
					FindTableType(table.Key).GetMethod("Install", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
						.Invoke(null, new object[] { table.Value });
					names.Add(table.Key.Name);
				}
				Version++;
			}
			return names;
		}

		/// <summary>In the background: downloads url + "setting.xml" into cachePath, loads it, then sets MD5 (or "Unknown Version." on failure).</summary>
		public static void LoadDataFromURLAsync(string url, string cachePath)
		{
			Task.Run(async () =>
			{
				try
				{
					byte[] data;
					using (HttpClient client = new HttpClient())
					{
						client.Timeout = TimeSpan.FromSeconds(30);
						data = await client.GetByteArrayAsync(url + SETTING_FILE);
					}
					if (!string.IsNullOrEmpty(cachePath))
					{
						Directory.CreateDirectory(cachePath);
						File.WriteAllBytes(Path.Combine(cachePath, SETTING_FILE), data);
					}
					using (XmlTextReader reader = new XmlTextReader(new MemoryStream(data)))
						LoadData(reader);
					MD5 = ComputeMD5(data);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("LoadDataFromURLAsync " + url + ": " + e.Message);
					MD5 = UNKNOWN_VERSION;
				}
			});
		}

		/// <summary>Lowercase hex MD5 of the bytes (the form compared with the server's setting_md5).</summary>
		public static string ComputeMD5(byte[] data)
		{
			return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data)).ToLowerInvariant();
		}

		static Type FindTableType(Type rowType)
		{
			for (Type t = rowType.BaseType; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(_GAMEDATA_<,>))
					return t;
			return null;
		}

		static object ParseRow(Type rowType, XmlNode rowNode)
		{
			object row = Activator.CreateInstance(rowType);
			foreach (XmlAttribute attr in rowNode.Attributes)
			{
				FieldInfo field = rowType.GetField(attr.Name, BindingFlags.Public | BindingFlags.Instance);
				if (field == null)
					throw new InvalidDataException(rowType.Name + " has no field " + attr.Name);
				field.SetValue(row, ParseValue(field.FieldType, attr.Value));
			}
			return row;
		}

		internal static object ParseValue(Type type, string text)
		{
			if (type == typeof(string))
				return text;
			if (type.IsArray && type.GetArrayRank() == 2)
			{
				string[] lines = text.Length == 0 ? new string[0] : text.Split(';');
				string[][] cells = Array.ConvertAll(lines, l => l.Split(','));
				int cols = 0;
				foreach (string[] c in cells)
					cols = Math.Max(cols, c.Length);
				Array array = Array.CreateInstance(type.GetElementType(), lines.Length, cols);
				for (int i = 0; i < cells.Length; i++)
					for (int j = 0; j < cells[i].Length; j++)
						array.SetValue(ParseValue(type.GetElementType(), cells[i][j].Trim()), i, j);
				return array;
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				string[] parts = text.Length == 0 ? new string[0] : (element == typeof(string) ? text.Split('|') : text.Split(','));
				Array array = Array.CreateInstance(element, parts.Length);
				for (int i = 0; i < parts.Length; i++)
					array.SetValue(ParseValue(element, element == typeof(string) ? parts[i] : parts[i].Trim()), i);
				return array;
			}
			if (type.IsEnum)
			{
				long number;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					return Enum.ToObject(type, number);
				return Enum.Parse(type, text.Trim(), true);
			}
			if (type == typeof(bool))
				return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
			if (!type.IsPrimitive && parse != null && parse.ReturnType == type)
				return parse.Invoke(null, new object[] { text });
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A row of a setting table.</summary>
	public abstract class _GAMEDATA_<T> where T : _GAMEDATA_<T>
	{
		public uint id;
		/// <summary>false for rows kept in the table but not in use.</summary>
		public bool Valid = true;

		public class IDComparer : IComparer<T>
		{
			public int Compare(T x, T y)
			{
				if (x == null || y == null)
					return (x == null ? 0 : 1) - (y == null ? 0 : 1);
				return x.id.CompareTo(y.id);
			}
		}
	}

	/// <summary>A setting table: rows of V by key K, kept in key order.</summary>
	public abstract class _GAMEDATA_<K, V> : _GAMEDATA_<V> where V : _GAMEDATA_<K, V>, new()
	{
		static Dictionary<K, V> m_Table = new Dictionary<K, V>();
		static List<V> m_List = new List<V>();

		/// <summary>The key of the row in its table (the id, unless the table says otherwise).</summary>
		protected internal virtual K Key { get { return (K)(object)id; } }

		internal static void Install(List<object> rows)
		{
			Dictionary<K, V> table = new Dictionary<K, V>();
			foreach (object row in rows)
				table[((V)row).Key] = (V)row;
			List<V> list = new List<V>(table.Values);
			list.Sort((a, b) => Comparer<K>.Default.Compare(a.Key, b.Key));
			m_Table = table;
			m_List = list;
		}

		/// <summary>The row of that key, or null.</summary>
		public static V GetData(K key)
		{
			V data;
			return key != null && m_Table.TryGetValue(key, out data) ? data : null;
		}

		/// <summary>The row at that position in key order, or null past the end.</summary>
		public static V GetByIndex(int index)
		{
			List<V> list = m_List;
			return index >= 0 && index < list.Count ? list[index] : null;
		}

		public static int GetMaxCount()
		{
			return m_List.Count;
		}

		/// <summary>The rows whose key is from..to (both included), in key order.</summary>
		public static List<V> RangeData(K from, K to)
		{
			return m_List.FindAll(x => Comparer<K>.Default.Compare(x.Key, from) >= 0 && Comparer<K>.Default.Compare(x.Key, to) <= 0);
		}

		/// <summary>Every row, in key order.</summary>
		protected static List<V> All { get { return m_List; } }
	}
}
