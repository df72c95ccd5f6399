using UnityEngine;

/// <summary>
/// The base of each screen's controller.
/// </summary>
public class BaseController : MonoBehaviour
{
	protected virtual void Start()
	{
		GoogleAnalyticsV3.instance.LogEvent("Screens", "Open", name, 0);
	}
}
