/*
 * Starts the main music on level selection and goes back to scene 1 on the back button.
 */
using UnityEngine;

public class SelectLevelController : BaseController
{
    protected override void Start()
    {
        base.Start();
        Music.instance.Play(Music.Type.MainMusic);
    }

    public void OnBackClick()
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        Application.LoadLevel(1);
    }
    
}
