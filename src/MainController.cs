/*
 * Starts the main music on the game screen and opens the pause dialog from the back key.
 */
using UnityEngine;
using System;


public class MainController : BaseController
{
	protected override void Start()
	{
		base.Start();
		Music.instance.Play(Music.Type.MainMusic);
	}

	public void PauseGame()
	{
		Sound.instance.PlayButton(Sound.Button.Default);
		DialogController.instance.ShowDialog(DialogType.Pause, DialogShow.REPLACE_CURRENT);
	}

	public void Update()
	{
		// Escape pauses only when no dialog is already showing, so repeated presses don't stack
		// dialogs.
		if (Input.GetKeyDown(KeyCode.Escape) && !DialogController.instance.IsDialogShowing())
			PauseGame();
	}
}
