/*
 * Wraps the Facebook SDK for one scene object: Awake publishes the instance, Start initializes the
 * SDK, and login and invites go through FB calls whose results arrive in callbacks.
 */
using System;
using UnityEngine;

public class FacebookController : MonoBehaviour
{
    public static FacebookController instance;

    /// <summary>
    /// Raised when an invitation has gone out.
    /// </summary>
    public event Action onAppRequestComplete;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        FB.Init(() => Debug.Log("Facebook initialized"));
    }

    public void LoginFacebook()
    {
        FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" },
            result => Debug.Log("Facebook logged in: " + FB.IsLoggedIn));
    }

    public void CustomInviteFriends()
    {
        FB.AppRequest("Come and play with me!", "Invite friends", result =>
        {
            // Needs a non-empty request ID and at least one subscriber.
            if (!string.IsNullOrEmpty(result.RequestID) && onAppRequestComplete != null)
                onAppRequestComplete();
        });
    }
}
