/*
 * Shows a level's best stars, point goal and mission targets before it starts. It builds the
 * missions from the level JSON. Start records the current level and closes the dialog. The level
 * scene loads once closing completes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StartLevelDialog : Dialog
{
	public GameObject startBtn;
	
	public Image star1;
	public Image star2;
	public Image star3;
	
	public Text point;
	public Text collect;
	
	private int currentLevel;
	public Sprite[] missionSprites;
	public GameObject missionRegion;

	private bool loadLevel = false;
	
	public void SetInfo(int level)
	{
		title.SetText("LEVEL " + level);
		currentLevel = level;
		// A level never played gives the default 0, which hides all three stars.
		int numStar = LevelController.GetNumStar(level, 0);
		
		star1.gameObject.SetActive(numStar >= 1);
		star2.gameObject.SetActive(numStar >= 2);
		star3.gameObject.SetActive(numStar >= 3);
		
		// The level is loaded here, before LoadedLevelNode is read, so the node belongs to this
		// level rather than to one cached earlier.
		Utils.LoadLevelJson(level);
		// Update point, collect
		int initPoint = int.Parse(GameState.LoadedLevelNode["points"].Value.Trim());
		point.text = "Get " + initPoint + " points";
		
		// The targets come as dash-separated integers, where each position is a mission type.
		string[] missionStrings = GameState.LoadedLevelNode["mission_target"].Value.Split('-');
		
		int type = 0;
		List<Mission> missions = new List<Mission>();
		// The type still advances past a zero target, so each target keeps its own type. For
		// "0-5-3" only types 1 and 2 are added, with targets 5 and 3.
		foreach (string s in missionStrings)
		{
			Mission mission = new Mission();
			mission.missionType = (Mission.Type)type;
			mission.missionTarget = int.Parse(s);
			
			if (mission.missionTarget > 0)
				missions.Add(mission);
			
			type ++;
		}
		
		// The first kept mission decides the wording, so at least one target must be non-zero.
		if (missions[0].missionType == Mission.Type.Backplane)
		{
			if (missions.Count == 1)
				collect.text = "Eliminate all backplanes";
			else
				collect.text = "Eliminate all backplanes & collect items";    
		}
		else
		{
			collect.text = "Collect specified items";
		}
		
		missionRegion.transform.localPosition = (missions[0].missionType == Mission.Type.Backplane && missions.Count > 1) ? new Vector3(0, -40) : new Vector3(0, -20);
		float scale = (missions.Count <= 2) ? 1 : 0.9f;
		// The row is narrower than in the end-level dialog. Three missions are spaced 100 apart,
		// two are spaced 120 apart (-60 and 60), and a single mission sits at 0.
		int spaceDistance = (missions.Count == 3 ? 300 : 240) / missions.Count;
		// Fill missions
		for (int i = 0; i < missionRegion.transform.childCount; i ++)
		{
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
			text.text = "x" + missions[i].missionTarget;
		}
	}
	
	public void StartLevel()
	{		
		GoogleAnalyticsV3.instance.LogEvent("Levels", "Start Level", "Level " + currentLevel, 0);
		// The level is stored before loading, so the next scene can find which level to play.
		LevelController.SetCurrentLevel(this.currentLevel);
		Sound.instance.PlayButton(Sound.Button.Default);
		LoadLevel();
	}
	
	public void LoadLevel()
	{
		Close();
		loadLevel = true;
	}
	
	public override void OnDialogCompleteClosed()
	{
		base.OnDialogCompleteClosed();
		
		// Only StartLevel/LoadLevel set the flag, so closing the dialog any other way leaves the
		// current scene.
		if (loadLevel)
			CUtils.LoadLevel(2);
	}
}
