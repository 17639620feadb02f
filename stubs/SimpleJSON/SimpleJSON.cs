// Stand-in for the SimpleJSON library: JSON.Parse reads JSON text into nodes (objects, arrays, values);
// nodes are read by key or index and write themselves back out as JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return new JSONLazy(); } }
		public virtual JSONNode this[string aKey] { get { return new JSONLazy(); } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual List<string> Keys() { return new List<string>(); }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public override string ToString() { return Value; }

		internal virtual void Write(StringBuilder sb) { sb.Append('"').Append(Escape(Value)).Append('"'); }

		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

		static bool IsNullish(object o) { return ReferenceEquals(o, null) || o is JSONLazy; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (IsNullish(a) || IsNullish(b)) return IsNullish(a) && IsNullish(b);
			if (b is string) return a.Value == (string)b;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s ?? "")
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			if (aJSON == null) return null;
			SkipSpace(aJSON, ref i);
			if (i == aJSON.Length) return null;
			JSONNode node = ParseValue(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length) throw new System.Exception("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
			return node;
		}

		static void SkipSpace(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length) throw new System.Exception("JSON Parse: unexpected end");
			char c = s[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++; SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != '"') throw new System.Exception("JSON Parse: key expected at " + i);
					string key = ParseString(s, ref i);
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':') throw new System.Exception("JSON Parse: ':' expected at " + i);
					i++;
					obj.Add(key, ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == '}') { i++; return obj; }
					throw new System.Exception("JSON Parse: ',' or '}' expected at " + i);
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++; SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == ']') { i++; return arr; }
					throw new System.Exception("JSON Parse: ',' or ']' expected at " + i);
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref i));

			// numbers, true, false, null: kept as their text
			int start = i;
			while (i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != ']' && !char.IsWhiteSpace(s[i])) i++;
			if (i == start) throw new System.Exception("JSON Parse: value expected at " + i);
			return new JSONData(s.Substring(start, i - start), false);
		}

		static string ParseString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++;
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) break;
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			throw new System.Exception("JSON Parse: unterminated string");
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return (aIndex < 0 || aIndex >= m_List.Count) ? new JSONLazy() : m_List[aIndex]; }
		}
		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				m_List[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		List<string> m_Order = new List<string>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazy(); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return (aIndex < 0 || aIndex >= m_Order.Count) ? new JSONLazy() : m_Dict[m_Order[aIndex]]; }
		}
		public override int Count { get { return m_Order.Count; } }
		public override List<string> Keys() { return new List<string>(m_Order); }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) aKey = "";
			if (!m_Dict.ContainsKey(aKey)) m_Order.Add(aKey);
			m_Dict[aKey] = aItem;
		}

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Order.Count; i++)
			{
				if (i > 0) sb.Append(',');
				sb.Append('"').Append(Escape(m_Order[i])).Append("\":");
				m_Dict[m_Order[i]].Write(sb);
			}
			sb.Append('}');
		}
	}

	// A plain value: a string, or a number / true / false / null kept as its text.
	public class JSONData : JSONNode
	{
		string m_Data;
		bool m_Quoted;

		public JSONData(string aData) : this(aData, true) { }
		internal JSONData(string aData, bool quoted) { m_Data = aData; m_Quoted = quoted; }

		public override string Value { get { return m_Data; } }

		internal override void Write(StringBuilder sb)
		{
			if (m_Quoted) base.Write(sb);
			else sb.Append(m_Data);
		}
	}

	// What a missing key or index reads as: compares equal to null.
	internal class JSONLazy : JSONNode
	{
		/// <summary>
		/// JSONLazy keeps the base Add, which does nothing; SimpleJSON's lazy node instead puts a
		/// new node under the missing key in its parent. So adding to a key that was never set here
		/// never creates that key.
		/// </summary>
		public override string Value { get { return null; } }
		internal override void Write(StringBuilder sb) { sb.Append("null"); }
	}
}
