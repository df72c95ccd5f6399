using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class CUtils
{
	private static double lastTime;

	public static void LoadLevel(int index)
	{
		Application.LoadLevel(index);
	}

	public static T GetRandom<T>(params T[] items)
	{
		return items[UnityEngine.Random.Range(0, items.Length)];
	}

	public static List<T> ToList<T>(T item)
	{
		return new List<T> { item };
	}

	/// <summary>
	/// The items of list at the given indexes, in the order of indexes.
	/// </summary>
	public static List<T> GetList<T>(List<T> list, int[] indexes)
	{
		return indexes.Select(i => list[i]).ToList();
	}

	/// <summary>
	/// Milliseconds since 1970, raised by one when a call comes within the same millisecond, so
	/// each call gives a new value.
	/// </summary>
	public static double GetCurrentTime()
	{
		lastTime = Math.Max(lastTime + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		return lastTime;
	}

	public static void SetActionTime(string key)
	{
		PlayerPrefs.SetString(key, GetCurrentTime().ToString());
	}

	/// <summary>
	/// Whether a paid purchase was made; the game sells nothing, so only a stored flag sets it.
	/// </summary>
	public static bool IsBuyItem()
	{
		return PlayerPrefs.GetInt("buy_item", 0) == 1;
	}

	public static void LikeFacebookPage(string pageId)
	{
		Application.OpenURL("https://www.facebook.com/" + pageId);
	}

	public static void RateGame()
	{
		Application.OpenURL("market://details?id=YOUR_PACKAGE_NAME");
	}

	public static void SetLocalY(this Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(position.x, y, position.z);
	}

	public static void SetText(this Text text, string value)
	{
		text.text = value;
	}

	public static void SetLocalScaleX(this Transform transform, float x)
	{
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(x, scale.y, scale.z);
	}
}
