using UnityEngine;

public static class FaceController
{
	/// <summary>
	/// The best score the player has made on the level, 0 if none.
	/// </summary>
	public static int GetMyScore(int level)
	{
		return PlayerPrefs.GetInt("my_score_" + level, 0);
	}

	public static void SetMyScore(int level, int score)
	{
		PlayerPrefs.SetInt("my_score_" + level, score);
	}
}
