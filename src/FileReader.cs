using System.IO;
using UnityEngine;

/// <summary>
/// Reads the text tables shipped under StreamingAssets.
/// </summary>
public static class FileReader
{
    /// <summary>
    /// The path starts with a separator, e.g. "/Tables/skin.txt". Throws when the file is missing.
    /// </summary>
    public static string ReadFile(string path)
    {
        return File.ReadAllText(Application.streamingAssetsPath + path);
    }
}
