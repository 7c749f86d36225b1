/// <summary>
/// Copies arrays and shuffles them in place with a Fisher–Yates pass driven by the shared random
/// generator.
/// </summary>
public static class ArrayUtils
{
    public static T[] GetCopy<T>(T[] array)
    {
        return (T[])array.Clone();
    }

    public static void Shuffle<T>(T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            n--;
            int k = RandomUtils.random.Next(n + 1);
            T value = array[k];
            array[k] = array[n];
            array[n] = value;
        }
    }
}
