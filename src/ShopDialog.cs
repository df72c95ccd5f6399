/*
 * Extends the shop dialog with a free-ruby offer earned by inviting Facebook friends. It hides the
 * notice when CUtils.IsBuyItem() is true. It credits 10 rubies when an app request completes.
 */
using UnityEngine.UI;


public class ShopDialog : CShopDialog
{
    public Text notice;
    public UnityEngine.GameObject freeRuby;

	protected override void Start()
	{
		base.Start ();
        // The handler added here is removed in OnDestroy, so a destroyed dialog is not called
        // back.
        FacebookController.instance.onAppRequestComplete += OnAppRequestComplete;
        if (CUtils.IsBuyItem())
        {
            notice.gameObject.SetActive(false);
        }
	}

    public void OnFreeRubyClick()
    {
        InviteFriends();
    }

    private void InviteFriends()
    {
        // A logged-out player sees a toast and then a login attempt, and the invite is not sent on
        // this click.
        if (CheckLoginFacebook())
        {
            FacebookController.instance.CustomInviteFriends();
        }
        else
        {
            ConnectFacebook();
        }
    }

    private bool CheckLoginFacebook()
    {
        if (!FB.IsLoggedIn)
        {
            Toast.instance.ShowMessage(Language.Get("CONNECT_FACEBOOK_FIRST"), 1.5f);
            return false;
        }

        return true;
    }

    private void ConnectFacebook()
    {
        // Login is only attempted once the SDK is initialized, so an early click does nothing
        // beyond the toast.
        if (FB.IsInitialized)
        {
            FacebookController.instance.LoginFacebook();
        }
    }

    private void OnAppRequestComplete()
    {
        GoogleAnalyticsV3.instance.LogEvent("Facebook", "invite friends", "invite friends", 0);
        // The credit amount and the amount in the message are separate literals, and both must
        // change together.
        CurrencyController.CreditBalance(10);
        string msg = "You have just received " + 10 + " rubies!";
        Toast.instance.ShowMessage(msg, 1.5f);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        FacebookController.instance.onAppRequestComplete -= OnAppRequestComplete;
    }


}
