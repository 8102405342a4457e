// Replacement for the MyJson library: parses JSON (through the BCL's JSON reader) into the node types that the
// scripts use; a value node's ToString() is its text, an object's or array's is its JSON.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace MyJson
{
	public interface IJsonNode
	{
		IDictionary<string, IJsonNode> asDict();
		IList<IJsonNode> AsList();
	}

	public class JsonNode_Object : Dictionary<string, IJsonNode>, IJsonNode
	{
		public IDictionary<string, IJsonNode> asDict() { return this; }
		public IList<IJsonNode> AsList() { throw new System.InvalidCastException("a JSON object is not a list"); }
		public override string ToString() { return "{" + string.Join(",", this.Select(p => MyJson.Quote(p.Key) + ":" + MyJson.Json(p.Value))) + "}"; }
	}

	public class JsonNode_Array : List<IJsonNode>, IJsonNode
	{
		public IDictionary<string, IJsonNode> asDict() { throw new System.InvalidCastException("a JSON array is not an object"); }
		public IList<IJsonNode> AsList() { return this; }
		public override string ToString() { return "[" + string.Join(",", this.Select(MyJson.Json)) + "]"; }
	}

	public class JsonNode_Value : IJsonNode
	{
		internal readonly string text;
		internal readonly bool isString;
		internal JsonNode_Value(string text, bool isString) { this.text = text; this.isString = isString; }
		public IDictionary<string, IJsonNode> asDict() { throw new System.InvalidCastException("a JSON value is not an object"); }
		public IList<IJsonNode> AsList() { throw new System.InvalidCastException("a JSON value is not a list"); }
		public override string ToString() { return text; }
	}

	public class MyJson
	{
		public static IJsonNode Parse(string json)
		{
			using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
				return Node(XElement.Load(reader));
		}

		static IJsonNode Node(XElement e)
		{
			string type = (string)e.Attribute("type") ?? "string";
			if (type == "object")
			{
				JsonNode_Object o = new JsonNode_Object();
				foreach (XElement child in e.Elements()) o[(string)child.Attribute("item") ?? child.Name.LocalName] = Node(child);
				return o;
			}
			if (type == "array")
			{
				JsonNode_Array a = new JsonNode_Array();
				a.AddRange(e.Elements().Select(Node));
				return a;
			}
			return new JsonNode_Value(type == "null" ? "null" : e.Value, type == "string");
		}

		internal static string Json(IJsonNode node)
		{
			JsonNode_Value v = node as JsonNode_Value;
			return v != null && v.isString ? Quote(v.text) : node.ToString();
		}

		internal static string Quote(string s)
		{
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
		}
	}
}
