/*
 * Drives the world map screen. On start it scrolls to the page of the world holding the highest
 * unlocked level. It also handles back, world selection and the shop dialog.
 */
using UnityEngine;

public class MapController : BaseController
{
    public SnapScrollRect scrollRect;
    /// <summary>
    /// These are the last level of each world. A level above the final value maps to index 4.
    /// </summary>
    private int[] WORLD_LEVELS = new int[] { 20, 40, 60, 80 };
    protected override void Start()
    {
        base.Start();
        Music.instance.Play(Music.Type.MainMusic);
        int currentLevel = LevelController.GetUnlockLevel();
        int worldIndex = GetWorldIndex(currentLevel);
        scrollRect.SetPage(worldIndex);
    }

    /// <summary>
    /// Counts the thresholds the level is strictly above. Level 20 gives 0, 21 gives 1 and 85 gives
    /// 4.
    /// </summary>
    private int GetWorldIndex(int level)
    {
        int index = 0;
        foreach (int worldLevel in WORLD_LEVELS)
        {
            if (level > worldLevel)
                index++;
            else
                break;
        }

        return index;
    }

    public void OnBackClick()
    {
        Sound.instance.PlayButton(Sound.Button.Default);
		CUtils.LoadLevel(0);
    }

    public void OnWorldSelected(int world)
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        // The selected world number is not used, and the level scene (2) is always loaded.
        CUtils.LoadLevel(2);
    }

    public void ShowShopDialog()
    {
        Sound.instance.PlayButton(Sound.Button.Default);
        DialogController.instance.ShowDialog(DialogType.Shop, DialogShow.REPLACE_CURRENT);
    }

    public void Update()
    {
		// Back acts only when no dialog is open.
		if (Input.GetKeyDown(KeyCode.Escape) && !DialogController.instance.IsDialogShowing())
            OnBackClick();
    }
}
