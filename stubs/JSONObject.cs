// Stand-in for the JSONObject asset that the Unity client uses: a small JSON value with only the
// members src/ calls. A string's text is kept as written between its quotes, in parsing and printing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class JSONObject : IEnumerable
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<string> keys;
	public List<JSONObject> list;
	public string str;
	public float n;
	public bool b;

	public JSONObject() { }

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY)
		{
			list = new List<JSONObject>();
			keys = new List<string>();
		}
	}

	public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
	{
		foreach (KeyValuePair<string, string> field in dic)
			AddField(field.Key, field.Value);
	}

	/// <summary>Parses JSON text; throws JSONException on text that is not JSON.</summary>
	public JSONObject(string json)
	{
		int at = 0;
		CopyFrom(Parse(json, ref at));
		SkipSpace(json, ref at);
		if (at != json.Length)
			throw new JSONException("Unexpected text at " + at);
	}

	public bool isContainer => type == Type.OBJECT || type == Type.ARRAY;

	public JSONObject this[string name]
	{
		get
		{
			int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
			return i < 0 ? null : list[i];
		}
	}

	public bool HasField(string name) => this[name] != null;

	public Vector3 vec3 => new Vector3(this["x"].n, this["y"].n, this["z"].n);

	public void AddField(string name, string val) => AddField(name, new JSONObject(Type.STRING) { str = val });
	public void AddField(string name, int val) => AddField(name, (float)val);
	public void AddField(string name, float val) => AddField(name, new JSONObject(Type.NUMBER) { n = val });
	public void AddField(string name, Vector3 val) => AddField(name, FromVector(val));

	/// <summary>
	/// The real JSONObject asset ignores a null obj and turns an array into an object with its
	/// indices as keys. This stub adds the key with a null entry and drops any earlier elements.
	/// </summary>
	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT)
			CopyFrom(new JSONObject(Type.OBJECT));
		keys.Add(name);
		list.Add(obj);
	}

	public void Add(Vector3 val) => Add(FromVector(val));

	/// <summary>
	/// The real asset ignores a null obj and keeps the existing list when it switches to an array.
	/// This stub adds null and drops any earlier fields.
	/// </summary>
	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY)
			CopyFrom(new JSONObject(Type.ARRAY));
		list.Add(obj);
	}

	public IEnumerator GetEnumerator() => list.GetEnumerator();

	public static implicit operator bool(JSONObject o) => (object)o != null;

	public override string ToString() => print();

	/// <summary>One line, numbers in the invariant culture.</summary>
	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append('"').Append(str).Append('"'); break;
			case Type.NUMBER: sb.Append(n.ToString(CultureInfo.InvariantCulture)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.NULL: sb.Append("null"); break;
			default:
				sb.Append(type == Type.OBJECT ? '{' : '[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					if (type == Type.OBJECT)
						sb.Append('"').Append(keys[i]).Append("\":");
					list[i].Print(sb);
				}
				sb.Append(type == Type.OBJECT ? '}' : ']');
				break;
		}
	}

	static JSONObject FromVector(Vector3 v)
	{
		JSONObject o = new JSONObject(Type.OBJECT);
		o.AddField("x", v.x);
		o.AddField("y", v.y);
		o.AddField("z", v.z);
		return o;
	}

	void CopyFrom(JSONObject o)
	{
		type = o.type;
		keys = o.keys;
		list = o.list;
		str = o.str;
		n = o.n;
		b = o.b;
	}

	static void SkipSpace(string s, ref int at)
	{
		while (at < s.Length && char.IsWhiteSpace(s[at]))
			at++;
	}

	static JSONObject Parse(string s, ref int at)
	{
		SkipSpace(s, ref at);
		if (at >= s.Length)
			throw new JSONException("Unexpected end of JSON");
		char c = s[at];
		if (c == '{' || c == '[')
		{
			JSONObject o = new JSONObject(c == '{' ? Type.OBJECT : Type.ARRAY);
			char close = c == '{' ? '}' : ']';
			at++;
			SkipSpace(s, ref at);
			if (at < s.Length && s[at] == close)
			{
				at++;
				return o;
			}
			while (true)
			{
				if (o.type == Type.OBJECT)
				{
					SkipSpace(s, ref at);
					o.keys.Add(ParseString(s, ref at));
					SkipSpace(s, ref at);
					Expect(s, ref at, ':');
				}
				o.list.Add(Parse(s, ref at));
				SkipSpace(s, ref at);
				if (at < s.Length && s[at] == ',')
				{
					at++;
					continue;
				}
				Expect(s, ref at, close);
				return o;
			}
		}
		if (c == '"')
			return new JSONObject(Type.STRING) { str = ParseString(s, ref at) };
		foreach (string word in new[] { "true", "false", "null" })
		{
			if (string.CompareOrdinal(s, at, word, 0, word.Length) == 0)
			{
				at += word.Length;
				return word == "null" ? new JSONObject() : new JSONObject(Type.BOOL) { b = word == "true" };
			}
		}
		int start = at;
		while (at < s.Length && "+-.eE0123456789".IndexOf(s[at]) >= 0)
			at++;
		if (!float.TryParse(s.Substring(start, at - start), NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
			throw new JSONException("Unexpected text at " + start);
		return new JSONObject(Type.NUMBER) { n = number };
	}

	// Returns the text between the quotes as written, escapes included.
	static string ParseString(string s, ref int at)
	{
		Expect(s, ref at, '"');
		int start = at;
		while (at < s.Length && s[at] != '"')
			at += s[at] == '\\' ? 2 : 1;
		if (at >= s.Length)
			throw new JSONException("Unterminated string");
		return s.Substring(start, at++ - start);
	}

	static void Expect(string s, ref int at, char c)
	{
		if (at >= s.Length || s[at] != c)
			throw new JSONException("Expected '" + c + "' at " + at);
		at++;
	}
}

public class JSONException : Exception
{
	public JSONException(string message) : base(message) { }
}
