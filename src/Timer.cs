using System;
using System.Collections;
using UnityEngine;

public static class Timer
{
	/// <summary>
	/// Runs action after the given seconds as a coroutine of owner, so it dies with owner.
	/// </summary>
	public static void Schedule(MonoBehaviour owner, float seconds, Action action)
	{
		owner.StartCoroutine(RunLater(seconds, action));
	}

	private static IEnumerator RunLater(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
}
