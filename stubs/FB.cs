// Stand-in for FB, the Facebook SDK for Unity (a sign-in service no registry serves). Local, no
// network: every call succeeds and calls back at once. Only what the game calls.
using System;
using System.Collections.Generic;

public class FBResult
{
    /// <summary>
    /// Set when an app request has gone out.
    /// </summary>
    public string RequestID;
}

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }

    public static void Init(Action onInitComplete)
    {
        IsInitialized = true;
        onInitComplete();
    }

    public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate callback)
    {
        IsLoggedIn = true;
        callback(new FBResult());
    }

    public static void AppRequest(string message, string title, FacebookDelegate callback)
    {
        callback(new FBResult { RequestID = "local" });
    }
}
