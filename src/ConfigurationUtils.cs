using System.IO;
using UnityEngine;

public static class ConfigurationUtils
{
    /// <summary>
    /// 获取配置初始地址
    /// </summary>
    /// <param name="relativePath">asset下的相对路径</param>
    /// <returns></returns>
    public static string GetInitPath(string relativePath)
    {
        string result;
        // Plain concatenation, so relativePath must begin with a separator, e.g. "/cfg.txt".
        result = Application.streamingAssetsPath + relativePath;
        return result;
    }

    /// <summary>
    /// 获取配置路径
    /// </summary>
    /// <param name="relativePath">asset下的相对路径</param>
    /// <returns></returns>
    public static string GetFilePath(string relativePath)
    {
        string result;
        result = Application.persistentDataPath + relativePath;
        return result;
    }

    /// <summary>
    /// 初始化配置文档
    /// </summary>
    /// <param name="relativePath">相对路径</param>
    public static void InitFile(string relativePath)
    {
        string filePath = GetFilePath(relativePath);
        // An existing copy is kept, so the default is copied from StreamingAssets only once.
        if (System.IO.File.Exists(filePath)) return;
        string initPath = GetInitPath(relativePath);
        // WWW is needed because on Android StreamingAssets lies inside the APK and File cannot
        // read it.
        using (WWW www = new WWW(initPath))
        {
            // Blocks the calling thread until the read finishes.
            while (!www.isDone){}
            // A failed read writes nothing, so a later call tries the copy again.
            if (!string.IsNullOrEmpty(www.error)) return;
            FileInfo fileInfo = new FileInfo(filePath);
            // Creates missing parent folders and does nothing if they exist.
            fileInfo.Directory.Create();
            File.WriteAllBytes(filePath, www.bytes);
        }
    }

    /// <summary>
    /// 读取文件内容
    /// </summary>
    /// <param name="relativePath">相对路径</param>
    /// <returns></returns>
    public static string[] ReadFile(string relativePath)
    {
        string filePath = GetFilePath(relativePath);
        // Throws if the file does not exist yet, so InitFile must run first.
        string[] contents = System.IO.File.ReadAllLines(filePath);
        return contents;
    }

    /// <summary>
    /// 写入文件信息
    /// </summary>
    /// <param name="relativePath">相对路径</param>
    /// <param name="lines">待写入内容</param>
    public static void WriteFile(string relativePath, string[] lines)
    {
        string filePath = GetFilePath(relativePath);
        


        // Replaces the whole file, and its folder must already exist.
        System.IO.File.WriteAllLines(filePath, lines);
    }
}
