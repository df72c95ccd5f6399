/*
 * Sets up one button of the level-select grid. Levels up to the unlocked level show the active
 * sprite, and finished levels show their earned stars. The current unlocked level also gets an
 * effect. Clicking opens the start-level dialog for that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    public Text levelText;
    public Image[] stars;
    public GameObject levelEffect;

    [HideInInspector]
    public int level;

    // Use this for initialization
    void Start() {
        int unlockLevel = LevelController.GetUnlockLevel();
        // Sibling index is zero-based, so the first child button is level 1.
        level = transform.GetSiblingIndex() + 1;
        levelText.text = level.ToString();

        CButton button = GetComponent<CButton>();
        button.SetActiveSprite(level <= unlockLevel);

        // Levels below the unlock level count as played; for example, 2 stars shows stars[0] and
        // stars[1] and hides stars[2].
        if (level < unlockLevel) {        
            int numStar = LevelController.GetNumStar(level);       

            stars[0].gameObject.SetActive(numStar >= 1);
            stars[1].gameObject.SetActive(numStar >= 2);
            stars[2].gameObject.SetActive(numStar >= 3);
        }
        else if (level == unlockLevel) {
            GameObject effect = Object.Instantiate(levelEffect, transform.position, Quaternion.identity);           
            effect.transform.SetParent(transform);
            // Reparenting keeps world scale, so the local scale is reset to one to size the effect
            // relative to the button.
            effect.transform.localScale = Vector3.one;
        }
    }    

    public void OnClick() {
        StartLevelDialog startLevelDialog = (StartLevelDialog)DialogController.instance.GetDialog(DialogType.StartLevel);
        startLevelDialog.SetInfo(level);
        DialogController.instance.ShowDialog(startLevelDialog, DialogShow.REPLACE_CURRENT);
        Sound.instance.PlayButton();
    }       
}
