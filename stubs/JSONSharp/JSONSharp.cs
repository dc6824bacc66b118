// Stand-in for the JSONSharp library, which no package registry serves. It holds only the
// members that IfaceControlLib's XmlXPathReader calls, written from those callers.
using System.Collections.Generic;
using System.Text;

namespace JSONSharp
{
	/// <summary>
	/// A JSON value that writes itself as JSON text through ToString.
	/// </summary>
	public abstract class JSONValue
	{
	}
}

namespace JSONSharp.Values
{
	public class JSONStringValue : JSONValue
	{
		private string _value;
		public JSONStringValue(string value)
		{
			_value = value;
		}
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in _value)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}
	}
}

namespace JSONSharp.Collections
{
	using JSONSharp.Values;

	public class JSONArrayCollection : JSONValue
	{
		public List<JSONValue> _values = new List<JSONValue>();
		public void Add(JSONValue value)
		{
			_values.Add(value);
		}
		public override string ToString()
		{
			return "[" + string.Join(",", _values) + "]";
		}
	}

	/// <summary>
	/// Keeps every name and value pair in the order added; a repeated name is written again.
	/// </summary>
	public class JSONObjectCollection : JSONValue
	{
		private List<KeyValuePair<JSONStringValue, JSONValue>> _pairs = new List<KeyValuePair<JSONStringValue, JSONValue>>();
		public void Add(JSONStringValue name, JSONValue value)
		{
			_pairs.Add(new KeyValuePair<JSONStringValue, JSONValue>(name, value));
		}
		public override string ToString()
		{
			List<string> items = new List<string>();
			foreach (KeyValuePair<JSONStringValue, JSONValue> pair in _pairs)
			{
				items.Add(pair.Key + ":" + pair.Value);
			}
			return "{" + string.Join(",", items) + "}";
		}
	}
}
