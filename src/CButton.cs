using UnityEngine;
using UnityEngine.UI;

public class CButton : MonoBehaviour
{
	public Sprite activeSprite;
	public Sprite inactiveSprite;
	public Text text;

	/// <summary>
	/// Shows the active or the inactive sprite on the button's Image (a locked level looks
	/// inactive).
	/// </summary>
	public void SetActiveSprite(bool active)
	{
		GetComponent<Image>().sprite = active ? activeSprite : inactiveSprite;
	}

	public void SetText(string value)
	{
		text.text = value;
	}
}
