// Stand-in for the JSONObject asset (global namespace): a JSON tree that parses (via System.Text.Json) and prints for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// Holds a JSON tree as a type tag plus two parallel lists, keys naming object fields and list
/// holding values, with scalars kept in str, i or n, and b. Parsing hands the text to
/// System.Text.Json's JsonDocument, and Load then copies each element recursively into new nodes.
/// Printing walks the same lists back to compact text through Print and Quote. The field setters
/// and Add turn a node of another type into an object or array and drop its old children, and a
/// null value is stored as a NULL node. Duplicate keys are kept: GetField and SetField act on the
/// first match, while RemoveField removes every match.
/// </summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type;
    // Values of an object or array, in order; keys[i] names list[i] in an object.
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public double n;
    public long i;
    // A NUMBER holds an integer in i (exact up to long range) when true, else a double in n.
    public bool useInt;
    public bool b;

    static readonly JsonDocumentOptions parseOptions = new JsonDocumentOptions
    {
        AllowTrailingCommas = true,
        CommentHandling = JsonCommentHandling.Skip,
        MaxDepth = 1024
    };

    // An empty object: fields or elements can be added at once, and it prints as {}.
    public JSONObject()
    {
        type = Type.OBJECT;
    }

    public JSONObject(Type t)
    {
        type = t;
    }

    public JSONObject(bool value)
    {
        type = Type.BOOL;
        b = value;
    }

    // Text that is not JSON gives a NULL object.
    public JSONObject(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        type = Type.NULL;
        if (string.IsNullOrWhiteSpace(json))
            return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json, parseOptions))
                Load(doc.RootElement);
        }
        catch (JsonException)
        {
            type = Type.NULL;
            list.Clear();
            keys.Clear();
        }
    }

    public static JSONObject nullJO
    {
        get { return new JSONObject(Type.NULL); }
    }

    public static implicit operator bool(JSONObject o)
    {
        return o != null;
    }

    public bool IsObject
    {
        get { return type == Type.OBJECT; }
    }

    public bool IsString
    {
        get { return type == Type.STRING; }
    }

    public int Count
    {
        get { return list.Count; }
    }

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    JSONObject child = new JSONObject(Type.NULL);
                    child.Load(p.Value);
                    keys.Add(p.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    JSONObject child = new JSONObject(Type.NULL);
                    child.Load(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                useInt = e.TryGetInt64(out i);
                n = useInt ? i : e.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    static JSONObject Of(string value)
    {
        if (value == null)
            return new JSONObject(Type.NULL);
        JSONObject o = new JSONObject(Type.STRING);
        o.str = value;
        return o;
    }

    static JSONObject Of(long value)
    {
        JSONObject o = new JSONObject(Type.NUMBER);
        o.useInt = true;
        o.i = value;
        o.n = value;
        return o;
    }

    static JSONObject Of(double value)
    {
        JSONObject o = new JSONObject(Type.NUMBER);
        o.n = value;
        return o;
    }

    // A float keeps its short decimal form (0.1f stays 0.1, not 0.100000001490116).
    static JSONObject Of(float value)
    {
        return Of(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
    }

    // ---- objects ----

    public JSONObject this[string key]
    {
        get { return GetField(key); }
        set { SetField(key, value); }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
        set { list[index] = value ?? new JSONObject(Type.NULL); }
    }

    public bool HasField(string key)
    {
        return type == Type.OBJECT && keys.IndexOf(key) >= 0;
    }

    // The first field of that name, or null.
    public JSONObject GetField(string key)
    {
        if (type != Type.OBJECT)
            return null;
        int at = keys.IndexOf(key);
        return at < 0 ? null : list[at];
    }

    // Appends the field, even when one of that name exists already.
    public void AddField(string key, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list.Clear();
            keys.Clear();
        }
        keys.Add(key);
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    public void AddField(string key, string value) { AddField(key, Of(value)); }
    public void AddField(string key, int value) { AddField(key, Of(value)); }
    public void AddField(string key, long value) { AddField(key, Of(value)); }
    public void AddField(string key, float value) { AddField(key, Of(value)); }
    public void AddField(string key, double value) { AddField(key, Of(value)); }
    public void AddField(string key, bool value) { AddField(key, new JSONObject(value)); }

    // Replaces the first field of that name, or appends it.
    public void SetField(string key, JSONObject value)
    {
        int at = type == Type.OBJECT ? keys.IndexOf(key) : -1;
        if (at < 0)
            AddField(key, value);
        else
            list[at] = value ?? new JSONObject(Type.NULL);
    }

    public void SetField(string key, string value) { SetField(key, Of(value)); }
    public void SetField(string key, int value) { SetField(key, Of(value)); }
    public void SetField(string key, long value) { SetField(key, Of(value)); }
    public void SetField(string key, float value) { SetField(key, Of(value)); }
    public void SetField(string key, bool value) { SetField(key, new JSONObject(value)); }

    // Removes every field of that name.
    public void RemoveField(string key)
    {
        if (type != Type.OBJECT)
            return;
        for (int at = keys.Count - 1; at >= 0; at--)
        {
            if (keys[at] == key)
            {
                keys.RemoveAt(at);
                list.RemoveAt(at);
            }
        }
    }

    // ---- arrays ----

    public void Add(JSONObject value)
    {
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            list.Clear();
            keys.Clear();
        }
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    public void Add(string value) { Add(Of(value)); }
    public void Add(int value) { Add(Of(value)); }

    // ---- whole ----

    public void Clear()
    {
        list.Clear();
        keys.Clear();
        str = null;
        n = 0;
        i = 0;
        useInt = false;
        b = false;
    }

    public JSONObject Copy()
    {
        JSONObject c = (JSONObject)MemberwiseClone();
        c.keys = new List<string>(keys);
        c.list = new List<JSONObject>(list.Count);
        foreach (JSONObject item in list)
            c.list.Add(item.Copy());
        return c;
    }

    // The fields that hold a string, number or bool, as text (strings unescaped); nested objects and arrays are left out.
    public Dictionary<string, string> ToDictionary()
    {
        Dictionary<string, string> d = new Dictionary<string, string>();
        for (int at = 0; at < list.Count && at < keys.Count; at++)
        {
            JSONObject v = list[at];
            if (v.type == Type.STRING)
                d[keys[at]] = v.str;
            else if (v.type == Type.NUMBER || v.type == Type.BOOL)
                d[keys[at]] = v.ToString();
        }
        return d;
    }

    // Compact JSON.
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.OBJECT:
                sb.Append('{');
                for (int at = 0; at < list.Count; at++)
                {
                    if (at > 0)
                        sb.Append(',');
                    Quote(sb, keys[at]);
                    sb.Append(':');
                    list[at].Print(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int at = 0; at < list.Count; at++)
                {
                    if (at > 0)
                        sb.Append(',');
                    list[at].Print(sb);
                }
                sb.Append(']');
                break;
            case Type.STRING:
                Quote(sb, str ?? "");
                break;
            case Type.NUMBER:
                sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
