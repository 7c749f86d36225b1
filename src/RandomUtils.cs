using System;

public static class RandomUtils
{
    /// <summary>
    /// One shared generator for the whole game; System.Random is not thread-safe, so use it from
    /// the main thread only.
    /// </summary>
    public static readonly Random random = new Random();
}
