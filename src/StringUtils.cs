using System;
using System.Linq;

public static class StringUtils
{
    private const string arraySeperator = ";";
    private static readonly string[] arraySeperators = new string[] { arraySeperator };

    /// <summary>
    /// Empty entries are dropped, so "1;;2;" gives two items and an empty string gives an empty
    /// array.
    /// </summary>
    public static string[] ToStringArray(string str)
    {
        return str.Split(arraySeperators, StringSplitOptions.RemoveEmptyEntries);
    }

    public static int[] ToIntArray(string str)
    {
        // int.Parse throws on any entry that is not a number.
        return str.Split(arraySeperators, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    }

    public static float[] ToFloatArray(string str)
    {
        // float.Parse follows the current culture, so "1,5" and "1.5" can parse differently from
        // device to device.
        return str.Split(arraySeperators, StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
    }

    public static string BuildString(string[] strs)
    {
        return string.Join(arraySeperator, strs);
    }

    public static string BuildString(int[] ints)
    {
        return string.Join(arraySeperator, ints.Select(n => n.ToString()).ToArray());
    }

    public static string BuildString(float[] floats)
    {
        // ToString also follows the current culture; the text must be read back under the same
        // culture to round-trip.
        return string.Join(arraySeperator, floats.Select(f => f.ToString()).ToArray());
    }
}
