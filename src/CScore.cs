using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating score; its first child holds the Text.
/// </summary>
public class CScore : MonoBehaviour
{
	/// <summary>
	/// Indexed by tile type; types past its end keep the Text's own colour.
	/// </summary>
	public Color[] colors;

	private void Start()
	{
		Destroy(gameObject, 1f);
	}

	public void UpdateColor(int type)
	{
		if (type < colors.Length)
			transform.GetChild(0).GetComponent<Text>().color = colors[type];
	}
}
