// Stand-in for the device's share sheet: prints what is shared and answers that it was shared.
using System;
using UnityEngine;

public static class NativeShareSheet
{
    // The sheet's answers, with the target the player picked.
    public static Action<string> onShareSuccess;
    public static Action<string> onShareCancel;

    public static void Share(string text, Texture2D texture)
    {
        Console.WriteLine("[share] " + text);
        onShareSuccess?.Invoke("share sheet");
    }
}
