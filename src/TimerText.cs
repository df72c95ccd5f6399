using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerText : MonoBehaviour
{
	/// <summary>
	/// Seconds left, shown as m:ss in the Text on the same object.
	/// </summary>
	public int timeValue;

	public Action onCountDownComplete;

	private bool isRunning;
	private float elapsed;

	public void Run()
	{
		isRunning = true;
	}

	public void SetTime(int seconds)
	{
		timeValue = Mathf.Max(0, seconds);
	}

	public void AddTime(int seconds)
	{
		SetTime(timeValue + seconds);
	}

	/// <summary>
	/// While running, takes one off each full second; at 0 it stops and raises
	/// onCountDownComplete.
	/// </summary>
	private void Update()
	{
		if (isRunning)
		{
			elapsed += Time.deltaTime;
			while (elapsed >= 1 && timeValue > 0)
			{
				elapsed--;
				timeValue--;
			}

			if (timeValue == 0)
			{
				isRunning = false;
				onCountDownComplete();
			}
		}

		GetComponent<Text>().text = timeValue / 60 + ":" + (timeValue % 60).ToString("00");
	}
}
