// Stand-in for the app store: answers unpaid; nothing is bought, so nothing is restored.
using System;

public static class AppStore
{
    // Restores earlier purchases; done gets whether the store answered.
    public static void RestoreTransactions(Action<bool> done)
    {
        Console.WriteLine("[store] restore purchases: nothing was bought");
        done(true);
    }
}
