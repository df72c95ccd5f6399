/*
 * Fills the end-of-level dialog from a level's result and lays out mission icons in a row. For a
 * passed level it also saves stars, raises the unlocked level and raises the best score. It then
 * plays the stars in sequence. Retry, quit and close only set flags. OnDialogCompleteClosed reads
 * them once the dialog has finished closing and picks the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndLevelDialog : Dialog
{
	public Button retryBtn;
	public Button nextBtn;
	
	public Animator star1;
	public Animator star2;
	public Animator star3;
	
	public Image titleStatus;
	public Sprite[] statusSprites;
	
	public CButton pointStatus;
	public CButton collectStatus;
	
	private int currentLevel;

	public Sprite[] missionSprites;
	public GameObject missionRegion;

	/// <summary>
	/// Together with loadMap, this decides which scene OnDialogCompleteClosed loads.
	/// </summary>
	private bool reloadLevel = false;
	private bool loadMap = false;
	
	public void SetInfo(int level, int numStar, bool enoughCollect, bool enoughScore, List<Mission> missions)
	{
		// A level counts as passed only when both the collect goal and the score goal are met.
		bool isPassLevel = enoughCollect && enoughScore;
		nextBtn.gameObject.SetActive(isPassLevel);
		// Without the next button, retry moves from x = -110 to the centre.
		retryBtn.transform.localPosition = isPassLevel ? new Vector3(-110, -160) : new Vector3(0, -160);
		currentLevel = level;
		// Passed the Level
		if (isPassLevel)
		{
			titleStatus.sprite = statusSprites[0];
			LevelController.SetNumStar(level, numStar);
		}
		else
		{
			titleStatus.sprite = statusSprites[1];
		}
		
		titleStatus.SetNativeSize();
		
		if(isPassLevel)
			StartCoroutine(ShowStars(numStar));
		
		// Update point, collect
		int point = int.Parse(GameState.LoadedLevelNode["points"].Value.Trim());
		pointStatus.SetActiveSprite(enoughScore);
		pointStatus.SetText("Get " + point + " points");
		
		collectStatus.SetActiveSprite(enoughCollect);
		// missions[0] is read here, so the list must hold at least one entry.
		if (missions[0].missionType == Mission.Type.Backplane)
		{
			if (missions.Count == 1)
				collectStatus.SetText("Eliminate all backplanes");
			else
				collectStatus.SetText("Eliminate all backplanes & collect items");
		}
		else
		{
			collectStatus.SetText("Collect specified items");
		}
		missionRegion.transform.localPosition = (missions[0].missionType == Mission.Type.Backplane && missions.Count > 1) ? new Vector3(0, -40) : new Vector3(0, -20);
		float scale = (missions.Count <= 2) ? 1 : 0.9f;
		// The spacing is set so the whole row spans a fixed width. With 3 missions it is 360/3 =
		// 120, so children sit at x = -120, 0 and 120. With 2 it is 260/2 = 130, giving -65 and
		// 65. A single mission sits at 0.
		int spaceDistance = (missions.Count == 3 ? 360 : 260) / missions.Count;
		for (int i = 0; i < missionRegion.transform.childCount; i ++)
		{
			// Spare children beyond the mission count are hidden but still positioned.
			missionRegion.transform.GetChild(i).gameObject.SetActive((i < missions.Count));
			missionRegion.transform.GetChild(i).transform.localPosition = new Vector3((i - missions.Count / 2.0f + 0.5f) * spaceDistance, 0);
			missionRegion.transform.GetChild(i).transform.localScale = new Vector3(scale, scale);
		}
		
		for (int i = 0; i < missions.Count; i ++)
		{
			Image icon = missionRegion.transform.GetChild(i).GetChild(0).GetComponent<Image>();
			Text text = missionRegion.transform.GetChild(i).GetChild(1).GetComponent<Text>();
			
			icon.sprite = missionSprites[(int)missions[i].missionType];
			icon.SetNativeSize();
			text.text = missions[i].Current + "/" + missions[i].missionTarget;

		}
		
		// Unlock next level
		if (isPassLevel)
		{
			// The unlock level and the best score are only ever raised, never lowered, by a
			// replay.
			if (LevelController.GetUnlockLevel() < level + 1)
				LevelController.SetUnlockLevel(level + 1);
			
			int score = TileRegion.instance.score.Number;
			if (FaceController.GetMyScore(level) < score)
				FaceController.SetMyScore(level, score);
		}
	}
	
	IEnumerator ShowStars(int numStar)
	{
		// Each later star appears 0.5 seconds after the previous one, and a missing animator is
		// skipped.
		if (numStar >= 1 && star1 != null)
			star1.SetBool("show", true);
		
		yield return new WaitForSeconds(0.5f);
		if (numStar >= 2 && star2 != null)
			star2.SetBool("show", true);
		
		yield return new WaitForSeconds(0.5f);
		if (numStar >= 3 && star3 != null)
			star3.SetBool("show", true);
	}
	
	public void RestartLevel()
	{
		Sound.instance.PlayButton(Sound.Button.Default);
		// RestartLevel sets reloadLevel after Close has already set loadMap. The reload check in
		// OnDialogCompleteClosed wins, so the level scene (2) is loaded rather than the map (1).
		LevelController.SetCurrentLevel(currentLevel);
		Close();
		reloadLevel = true;
	}
	
	public void Quit()
	{
		Sound.instance.PlayButton(Sound.Button.Default);
		Close();
	}

	public override void Close()
	{
		base.Close();
		loadMap = true;
	}

	public override void OnDialogCompleteClosed()
	{
		base.OnDialogCompleteClosed();
		
		// Quit and a plain Close lead to scene 1, and a restart leads to scene 2.
		if (loadMap && !reloadLevel)
			CUtils.LoadLevel(1);
		if (reloadLevel)
			CUtils.LoadLevel(2);
	}
}
