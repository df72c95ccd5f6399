/*
 * Holds the parsed level JSON in a static field that the level dialogs read.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GameState
{
	private static JSONNode loadedLevelNode;

	public static JSONNode LoadedLevelNode
	{
		get 
		{
			// A value appears here only if Utils.LoadLevelJson assigns it, since the getter
			// returns the field afterwards.
			if (loadedLevelNode == null)
				Utils.LoadLevelJson(LevelController.GetCurrentLevel());
			
			return loadedLevelNode;
		}
		set
		{
			loadedLevelNode = value;
		}
	}
	
}
