using UnityEngine;
using UnityEngine.UI;

public class CTextNumber : MonoBehaviour
{
	private int number;

	/// <summary>
	/// The number, shown in the Text on the same object.
	/// </summary>
	public int Number
	{
		get
		{
			return number;
		}
		set
		{
			number = value;
			GetComponent<Text>().text = value.ToString();
		}
	}
}
