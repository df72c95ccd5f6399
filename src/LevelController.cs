/*
 * Keeps level progress in PlayerPrefs: the unlocked level, the level being played and each level's
 * star count, which read back with defaults when unset.
 */
using UnityEngine;

public static class LevelController
{
	/// <summary>
	/// The highest level the player may play; a new install starts at 1.
	/// </summary>
	public static int GetUnlockLevel()
	{
		return PlayerPrefs.GetInt("unlock_level", 1);
	}

	public static void SetUnlockLevel(int level)
	{
		PlayerPrefs.SetInt("unlock_level", level);
	}

	public static int GetCurrentLevel()
	{
		return PlayerPrefs.GetInt("current_level", 1);
	}

	public static void SetCurrentLevel(int level)
	{
		PlayerPrefs.SetInt("current_level", level);
	}

	public static int GetNumStar(int level, int defaultValue = 0)
	{
		// Level 3 reads the key num_star_3; a level never saved gives defaultValue.
		return PlayerPrefs.GetInt("num_star_" + level, defaultValue);
	}

	public static void SetNumStar(int level, int numStar)
	{
		PlayerPrefs.SetInt("num_star_" + level, numStar);
	}
}
