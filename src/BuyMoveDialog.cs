/*
 * Shows the out-of-moves or time-up prompt with a matching icon and text, and forwards the play-on
 * and give-up button clicks to callbacks that the caller assigns.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyMoveDialog : Dialog
{
    public System.Action onPlayOn;
    public System.Action onGiveUp;
    
    public Sprite[] icons;
    public Image icon;

    /// <summary>
    /// Any limit type other than Move gets the time wording, and the icon array is indexed by the
    /// enum's integer value.
    /// </summary>
    public void UpdateInfo(TileRegion.LimitType type)
    {
        icon.sprite = icons[(int)type];
        title.SetText((type == TileRegion.LimitType.Move) ? "Out of moves!" : "Time Up!");
        message.SetText((type == TileRegion.LimitType.Move) ? "Buy more moves to continue" : "Buy more time to continue");
    }

    public void OnPlayOnClick()
    {
        // Both callbacks must be assigned before the buttons are clicked, since they are invoked
        // without a null check.
        onPlayOn();
    }

    public void OnGiveUpClick()
    {
        onGiveUp();
    }
}
