// Stand-in for the Tenjin attribution SDK: records what would be sent.
using System.Collections.Generic;

public static class Tenjin
{
    private static readonly BaseTenjin Instance = new BaseTenjin();

    public static BaseTenjin getInstance(string apiKey)
    {
        return Instance;
    }
}

public class BaseTenjin
{
    // What the SDK would have sent, in order.
    public static readonly List<string> Events = new List<string>();

    public void Connect()
    {
        Events.Add("connect");
    }

    public void SendEvent(string name, string value)
    {
        Events.Add(name + "=" + value);
    }
}
