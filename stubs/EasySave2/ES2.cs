// Stand-in for Easy Save 2 (ES2): values kept on disk under Application.persistentDataPath. An id
// is "file" or "file?tag=name": a file holds any number of tags, and the plain id is its own tag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class ES2
{
    private static string PathOf(string id, out string tag)
    {
        int mark = id.IndexOf("?tag=", StringComparison.Ordinal);
        tag = mark < 0 ? "" : id.Substring(mark + 5);
        return Path.Combine(Application.persistentDataPath, mark < 0 ? id : id.Substring(0, mark));
    }

    public static void Save<T>(T value, string identifier)
    {
        string text = value is IFormattable f ? f.ToString(value is DateTime ? "o" : null, CultureInfo.InvariantCulture) : value.ToString();
        SaveFile.Change(PathOf(identifier, out string tag), d => d[tag] = text);
    }

    /// <summary>Throws when the id isn't saved.</summary>
    public static T Load<T>(string identifier)
    {
        string path = PathOf(identifier, out string tag);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("ES2: nothing saved as " + identifier);
        }
        return (T)Convert.ChangeType(SaveFile.Read(path)[tag], typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>A plain id exists once any tag of its file is saved.</summary>
    public static bool Exists(string identifier)
    {
        string path = PathOf(identifier, out string tag);
        return File.Exists(path) && (tag == "" || SaveFile.Read(path).ContainsKey(tag));
    }

    /// <summary>A plain id removes the whole file; a tagged id, that tag.</summary>
    public static void Delete(string identifier)
    {
        string path = PathOf(identifier, out string tag);
        if (tag == "")
        {
            File.Delete(path);
        }
        else if (File.Exists(path))
        {
            SaveFile.Change(path, d => d.Remove(tag));
        }
    }
}
