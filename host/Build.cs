// Helpers that build objects the way the game's scene and prefab files hold them: placeholder
// objects (no meshes, textures or sounds) with the components and serialized fields that the
// scripts read, and the game's data files read into those fields by name.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
    private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A plain object, under parent when one is given.</summary>
    public static GameObject Obj(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>A UI object (with a RectTransform) under parent.</summary>
    public static GameObject UI(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields, given as name and value pairs.</summary>
    public static T Add<T>(GameObject go, params (string name, object value)[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    /// <summary>Sets fields by name, public or not, declared on the object's class or a base.</summary>
    public static void Set(object target, params (string name, object value)[] fields)
    {
        foreach ((string name, object value) in fields)
        {
            Field(target.GetType(), name).SetValue(target, value);
        }
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    public static Text Label(Transform parent, string name, string text = "")
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with its label in a "Text" child. onClick, when given, is wired as a scene file
    /// wires it (a persistent listener).
    /// </summary>
    public static Button Button(Transform parent, string name, string label, UnityAction onClick = null)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        Label(go.transform, "Text", label);
        if (onClick != null)
        {
            EngineHost.AddPersistentListener(button.onClick, onClick);
        }
        return button;
    }

    /// <summary>
    /// A menu as CMenu expects it: an inactive UI object with its CanvasGroup and Animator.
    /// Without declared fade states the menu switches at once.
    /// </summary>
    public static T Menu<T>(Transform parent, string name) where T : CMenu
    {
        GameObject go = UI(name, parent);
        go.SetActive(false);
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        Animator animator = go.AddComponent<Animator>();
        return Add<T>(go, ("canvasGroup", group), ("animControll", animator));
    }

    /// <summary>The game's data file of that name, shipped in src/Data.</summary>
    public static JsonElement Data(string file)
    {
        using (JsonDocument document = JsonDocument.Parse(DataText(file)))
        {
            return document.RootElement.Clone();
        }
    }

    public static string DataText(string file)
    {
        using (Stream stream = typeof(GameSettings).Assembly.GetManifestResourceStream(file))
        using (StreamReader reader = new StreamReader(stream))
        {
            return reader.ReadToEnd();
        }
    }

    /// <summary>Reads a JSON object into the target's fields, by field name.</summary>
    public static void Fill(object target, JsonElement json)
    {
        foreach (JsonProperty property in json.EnumerateObject())
        {
            FieldInfo field = Field(target.GetType(), property.Name);
            field.SetValue(target, Read(field.FieldType, property.Value));
        }
    }

    private static object Read(Type type, JsonElement json)
    {
        if (type == typeof(string))
        {
            return json.GetString();
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, json.GetString());
        }
        if (type.IsPrimitive)
        {
            return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False
                ? json.GetBoolean()
                : Convert.ChangeType(json.GetDouble(), type);
        }
        if (type.IsArray)
        {
            Type elementType = type.GetElementType();
            Array array = Array.CreateInstance(elementType, json.GetArrayLength());
            int i = 0;
            foreach (JsonElement item in json.EnumerateArray())
            {
                array.SetValue(Read(elementType, item), i++);
            }
            return array;
        }
        if (json.ValueKind == JsonValueKind.Number)
        {
            // Wrappers such as ProtectedInt convert from their plain value.
            MethodInfo convert = type.GetMethod("op_Implicit", new[] { typeof(int) });
            return convert.Invoke(null, new object[] { json.GetInt32() });
        }
        object value = Activator.CreateInstance(type, true);
        Fill(value, json);
        return value;
    }
}
