/*
 * Holds an on/off state, showing onSprite or offSprite in the object's Image whenever it is set or
 * toggled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
	public Sprite onSprite;
	public Sprite offSprite;

	private bool isOn;

	public bool IsOn
	{
		get
		{
			return isOn;
		}
		set
		{
			isOn = value;
			GetComponent<Image>().sprite = value ? onSprite : offSprite;
		}
	}

	public void Toggle()
	{
		IsOn = !isOn;
	}
}
