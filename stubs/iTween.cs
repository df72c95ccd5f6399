// Stand-in for iTween, the tween library for Unity: moves and scales a GameObject over virtual time, then sends its
// oncomplete message to it. Only the calls the game makes.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only three curves here, while iTween has many more, such as linear and spring.
	/// </summary>
	public enum EaseType { easeOutExpo, easeInOutQuad, easeOutElastic }

	private bool scale;
	private Vector3 from, to, amount;
	private bool relative, begun;
	private float time, speed, delay, elapsed;
	private EaseType easeType;
	private string onComplete;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// An odd trailing argument is dropped here, whereas iTween logs an error and returns null
		// for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Add(target, args, false).to = (Vector3)args["position"];
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, args, false);
		tween.relative = true;
		tween.amount = (Vector3)args["amount"];
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Add(target, args, true).to = (Vector3)args["scale"];
	}

	private static iTween Add(GameObject target, Hashtable args, bool scale)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.scale = scale;
		tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1;
		tween.speed = args.ContainsKey("speed") ? Convert.ToSingle(args["speed"]) : 0;
		tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0;
		tween.easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.onComplete = args["oncomplete"] as string;
		return tween;
	}

	/// <summary>
	/// Starts from where the object is once the delay has passed; with a speed the time is distance / speed.
	/// </summary>
	private void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		if (!begun)
		{
			begun = true;
			from = scale ? transform.localScale : transform.position;
			if (relative)
				to = from + amount;
			if (speed > 0)
				time = (to - from).magnitude / speed;
		}
		float t = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
		Vector3 value = Vector3.Lerp(from, to, Ease(t));
		if (scale)
			transform.localScale = value;
		else
			transform.position = value;
		if (t < 1)
			return;
		Destroy(this);
		if (onComplete != null)
			gameObject.SendMessage(onComplete);
	}

	private float Ease(float t)
	{
		switch (easeType)
		{
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
			case EaseType.easeOutElastic:
				return t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			default:
				return t >= 1 ? 1 : (float)(1 - Math.Pow(2, -10 * t));
		}
	}
}
