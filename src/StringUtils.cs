/*
 * Converts between semicolon-separated strings and string, int and float arrays, and splits and
 * quotes comma-separated table lines using double-quote escaping. The To*Array methods drop empty
 * entries, so "1;;2;" yields [1, 2].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class StringUtils
{
    private const string arraySeparator = ";";
    private static readonly string[] arraySeparators = new string[] { arraySeparator };

    public static string[] ToStringArray(string str)
    {
        return str.Split(arraySeparators, StringSplitOptions.RemoveEmptyEntries);
    }

    public static int[] ToIntArray(string str)
    {
        // int.Parse and float.Parse use the current culture and throw on any entry that does not
        // parse.
        return str.Split(arraySeparators, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    }

    public static float[] ToFloatArray(string str)
    {
        return str.Split(arraySeparators, StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
    }

    public static string BuildString(string[] strs)
    {
        return string.Join(arraySeparator, strs);
    }

    public static string BuildString(int[] ints)
    {
        return string.Join(arraySeparator, ints.Select(n => n.ToString()).ToArray());
    }

    public static string BuildString(float[] floats)
    {
        // f.ToString() also uses the current culture, so the output reads back through
        // ToFloatArray only under the same culture.
        return string.Join(arraySeparator, floats.Select(f => f.ToString()).ToArray());
    }

    /// <summary>
    /// Splits a table line on commas; a field in double quotes may hold commas, and "" in it is one quote.
    /// </summary>
    public static string[] SplitTableLine(string line)
    {
        var parts = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            // Inside quotes, a doubled quote appends one quote and skips the second, so "a""b"
            // reads as a"b.
            if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
            {
                field.Append(c);
                i++;
            }
            else if (c == '"' && (quoted || field.Length == 0))
            {
                quoted = !quoted;
            }
            else if (c == ',' && !quoted)
            {
                parts.Add(field.ToString());
                field.Length = 0;
            }
            else
            {
                field.Append(c);
            }
        }
        // The last field is added after the loop, so an empty line gives one empty field and a
        // trailing comma gives a trailing empty field.
        parts.Add(field.ToString());
        return parts.ToArray();
    }

    /// <summary>
    /// Quotes a field that holds a comma or a quote, so that SplitTableLine reads it back whole.
    /// </summary>
    public static string ToTableField(string field)
    {
        // Null and plain fields come back unchanged, and only a comma or a quote triggers quoting,
        // so a,b becomes "a,b".
        if (field == null || field.IndexOfAny(new char[] { ',', '"' }) < 0)
        {
            return field;
        }
        return "\"" + field.Replace("\"", "\"\"") + "\"";
    }
}
