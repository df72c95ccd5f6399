using UnityEngine;

public class SnapScrollRect : MonoBehaviour
{
	/// <summary>
	/// Holds the pages side by side, pageWidth apart, page 0 at x = 0.
	/// </summary>
	public Transform content;
	public float pageWidth;

	[HideInInspector]
	public int currentPage;

	public void SetPage(int index)
	{
		currentPage = index;
		content.localPosition = new Vector3(-index * pageWidth, content.localPosition.y);
	}
}
