using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
	public static Toast instance;

	public Text text;

	private void Awake()
	{
		instance = this;
		text.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the message for the given seconds; a newer message cancels the hiding of an older one.
	/// </summary>
	public void ShowMessage(string message, float seconds)
	{
		text.text = message;
		text.gameObject.SetActive(true);
		StopAllCoroutines();
		Timer.Schedule(this, seconds, () => text.gameObject.SetActive(false));
	}
}
