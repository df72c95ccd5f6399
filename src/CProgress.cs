using UnityEngine;

public class CProgress : MonoBehaviour
{
	/// <summary>
	/// Grows along x from 0 to 1 as Current goes from 0 to maxProgress.
	/// </summary>
	public Transform bar;
	/// <summary>
	/// Star marks as fractions of maxProgress; the first sits at the level's target points, half
	/// of maxProgress.
	/// </summary>
	public float[] stars = { 0.5f, 0.75f, 1f };

	[HideInInspector]
	public int maxProgress;

	private int current;

	public int Current
	{
		get
		{
			return current;
		}
		set
		{
			current = value;
			bar.SetLocalScaleX(Mathf.Min(1f, (float)current / maxProgress));
		}
	}

	/// <summary>
	/// How many star marks Current has reached.
	/// </summary>
	public int MaxReachTarget()
	{
		int count = 0;
		foreach (float star in stars)
		{
			if (current >= star * maxProgress)
				count++;
		}

		return count;
	}
}
