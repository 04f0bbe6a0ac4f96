// Stand-in for the MiniJSON_Old helper bundled with Prime31's plug-ins, with which UserAnalytics
// keeps its counters: JsonEncode turns Hashtables, lists, strings, numbers, bools and null into
// JSON text; JsonDecode turns it back into Hashtable, ArrayList, string, double, bool or null, and
// gives null for text that is not JSON. The parsing and writing are System.Text.Json's.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON_Old
{
    public static object JsonDecode(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json ?? ""))
            {
                return FromElement(document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object FromElement(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = FromElement(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(FromElement(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    /// <summary>Gives null when a value cannot be written as JSON.</summary>
    public static string JsonEncode(object json)
    {
        MemoryStream stream = new MemoryStream();
        using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
        {
            if (!Write(writer, json))
            {
                return null;
            }
        }
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    private static bool Write(Utf8JsonWriter writer, object value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
        }
        else if (value is string s)
        {
            writer.WriteStringValue(s);
        }
        else if (value is bool b)
        {
            writer.WriteBooleanValue(b);
        }
        else if (value is IDictionary dictionary)
        {
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in dictionary)
            {
                writer.WritePropertyName(entry.Key.ToString());
                if (!Write(writer, entry.Value))
                {
                    return false;
                }
            }
            writer.WriteEndObject();
        }
        else if (value is IList list)
        {
            writer.WriteStartArray();
            foreach (object item in list)
            {
                if (!Write(writer, item))
                {
                    return false;
                }
            }
            writer.WriteEndArray();
        }
        else if (value is char c)
        {
            writer.WriteStringValue(c.ToString());
        }
        else if (value is IConvertible number && number.GetTypeCode() >= TypeCode.SByte && number.GetTypeCode() <= TypeCode.Decimal)
        {
            writer.WriteNumberValue(Convert.ToDouble(number));
        }
        else
        {
            return false;
        }
        return true;
    }
}
