/*
 * Runs the home screen. It starts the main music and syncs the sound and music toggles with the
 * saved state. It also routes the menu buttons to play, the Facebook page or rating.
 */
using UnityEngine;

public class HomeController : BaseController
{
    private const int PLAY = 0;
    private const int FACEBOOK = 1;
    private const int RATE = 2;

    public ToggleButton tgSound;
    public ToggleButton tgMusic;

    protected override void Start()
    {
        base.Start();
        Music.instance.Play(Music.Type.MainMusic);
        // The toggles are initialised from the audio singletons, so the screen reflects settings
        // saved earlier.
        tgSound.IsOn = Sound.instance.IsEnabled();
        tgMusic.IsOn = Music.instance.IsEnabled();

        CUtils.SetActionTime("show_ads");
    }

    public void OnToggleSound()
    {
        // The toggle is flipped first and its new state is then applied, so the button and the
        // setting stay in step.
        tgSound.Toggle();
        Sound.instance.SetEnabled(tgSound.IsOn);
        Sound.instance.PlayButton(Sound.Button.Default);
    }

    public void OnToggleMusic()
    {
        tgMusic.Toggle();
        Music.instance.SetEnabled(tgMusic.IsOn, true);
        Sound.instance.PlayButton(Sound.Button.Default);
    }

    public void OnClick(int index)
    {
        // The index comes from the button and matches the PLAY, FACEBOOK and RATE constants. Any
        // other value does nothing except play the click sound.
        switch (index)
        {
            case PLAY:
                CUtils.LoadLevel(1);
                break;
            case FACEBOOK:
                CUtils.LikeFacebookPage("YOUR_FACEBOOK_PAGE_ID");
				break;
            case RATE:
                CUtils.RateGame();
                break;
        }

        Sound.instance.PlayButton(Sound.Button.Default);
    }

}
