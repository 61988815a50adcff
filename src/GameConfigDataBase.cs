/*
 * Loads config tables from CSV by reflection and serves rows by Id. The first request for a row
 * type runs Load, which parses StreamingAssets/<type name>.csv with ParseCsv, maps header names to
 * public fields and converts each cell with ToFieldType. Load caches both the row list and an Id
 * index, and every later request reads that cache. ConfigData.GetValue reads a field by name,
 * which Load uses to find each row's Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Base of the config rows: fields are the table's columns.
/// </summary>
public class ConfigData
{
    /// <summary>
    /// The value of the public field with that name, or null when there is none.
    /// </summary>
    public object GetValue(string field)
    {
        // Only public instance fields are found, matched case-sensitively; properties are not
        // found.
        FieldInfo info = GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
        return info == null ? null : info.GetValue(this);
    }
}

/// <summary>
/// Reads the config tables, StreamingAssets/&lt;row class name&gt;.csv, once per row class.
/// First line = field names, the rest = rows; Id is the key.
/// </summary>
public static class GameConfigDataBase
{
    private static Dictionary<Type, object> tables = new Dictionary<Type, object>();
    private static Dictionary<Type, Dictionary<string, ConfigData>> keys = new Dictionary<Type, Dictionary<string, ConfigData>>();

    /// <summary>
    /// The row whose Id is id, or null.
    /// </summary>
    public static T GetConfigData<T>(string id, string arg2 = null) where T : ConfigData, new()
    {
        // Load runs first, so keys has an entry for T even when the file is missing.
        Load<T>();
        ConfigData row;
        if (id != null && keys[typeof(T)].TryGetValue(id, out row))
            return (T)row;
        return null;
    }

    /// <summary>
    /// All rows, in file order, in a new list.
    /// </summary>
    public static List<T> GetConfigDatas<T>(string arg = null) where T : ConfigData, new()
    {
        // The copy lets callers add or remove rows without touching the cache. The rows are still
        // the cached objects, so changing a field shows in later lookups.
        return new List<T>(Load<T>());
    }

    public static T GetConfigDataOneById<T>(string id) where T : ConfigData, new()
    {
        return GetConfigData<T>(id);
    }

    private static List<T> Load<T>() where T : ConfigData, new()
    {
        object cached;
        // A missing table is cached as empty too, so the file is not looked for again.
        if (tables.TryGetValue(typeof(T), out cached))
            return (List<T>)cached;

        List<T> rows = new List<T>();
        Dictionary<string, ConfigData> byId = new Dictionary<string, ConfigData>();
        string path = Path.Combine(Application.streamingAssetsPath, typeof(T).Name + ".csv");
        if (File.Exists(path))
        {
            List<List<string>> cells = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            if (cells.Count > 0)
            {
                List<string> header = cells[0];
                FieldInfo[] fields = new FieldInfo[header.Count];
                for (int c = 0; c < header.Count; c++)
                    fields[c] = typeof(T).GetField(header[c].Trim(), BindingFlags.Public | BindingFlags.Instance);
                for (int r = 1; r < cells.Count; r++)
                {
                    List<string> line = cells[r];
                    if (line.Count == 1 && line[0] == "")
                        continue;
                    T row = new T();
                    // A short line leaves the remaining fields at their defaults, and cells past
                    // the header are ignored.
                    for (int c = 0; c < header.Count && c < line.Count; c++)
                    {
                        // Empty cells keep the default, such as 0 or null, instead of failing to
                        // parse.
                        if (fields[c] == null || line[c] == "")
                            continue;
                        try
                        {
                            fields[c].SetValue(row, ToFieldType(line[c], fields[c].FieldType));
                        }
                        catch (Exception)
                        {
                            // The field keeps its default and the row is still added. r is the
                            // record's index with the header as 0, and a quoted record may span
                            // lines.
                            Debug.Log("GameConfigDataBase: " + typeof(T).Name + " row " + r + " " + header[c] + " = \"" + line[c] + "\" is not a " + fields[c].FieldType.Name);
                        }
                    }
                    rows.Add(row);
                    object id = row.GetValue("Id");
                    // On a duplicate Id the first row answers lookups, while every row stays in
                    // the list. Id is null only when T has no Id field or a string Id was left
                    // empty.
                    if (id != null && !byId.ContainsKey(id.ToString()))
                        byId.Add(id.ToString(), row);
                }
            }
        }
        else
        {
            Debug.Log("GameConfigDataBase: no table " + path);
        }
        tables[typeof(T)] = rows;
        keys[typeof(T)] = byId;
        return rows;
    }

    /// <summary>
    /// Strings keep their spaces. Other values are trimmed and parsed with the invariant culture,
    /// so " 7 " gives 7. A bool is true for "1" or "true" in any case and false otherwise.
    /// </summary>
    private static object ToFieldType(string s, Type type)
    {
        if (type == typeof(string))
            return s;
        s = s.Trim();
        if (type == typeof(int))
            return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
        if (type == typeof(float))
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        if (type == typeof(bool))
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// RFC 4180: comma separated, fields may be quoted, "" is a quote inside quotes, quoted fields
    /// may hold line breaks. Lines end with CRLF or LF.
    /// </summary>
    private static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> result = new List<List<string>>();
        List<string> line = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        int i = 0;
        while (i < text.Length)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch == '"')
                {
                    // A doubled quote inside quotes is one quote, so "x""y" gives x"y.
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    cell.Append(ch);
                }
            }
            else if (ch == '"')
            {
                // A quote anywhere outside quotes opens a quoted run, so a"b,c"d is one cell
                // ab,cd.
                quoted = true;
            }
            else if (ch == ',')
            {
                line.Add(cell.ToString());
                cell.Clear();
            }
            else if (ch == '\r' || ch == '\n')
            {
                // CRLF counts as one break, and a lone CR or LF also ends the record.
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                line.Add(cell.ToString());
                cell.Clear();
                result.Add(line);
                line = new List<string>();
            }
            else
            {
                cell.Append(ch);
            }
            i++;
        }
        // This keeps a last record that has no trailing break. Text ending in a break adds no
        // empty record.
        if (cell.Length > 0 || line.Count > 0)
        {
            line.Add(cell.ToString());
            result.Add(line);
        }
        return result;
    }
}
