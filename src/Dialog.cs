using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog shown by DialogController; on its own it serves as the Pause dialog, whose button
/// calls Close.
/// </summary>
public class Dialog : MonoBehaviour
{
	public Text title;
	public Text message;

	private bool isClosing;

	/// <summary>
	/// Opens by growing from half size.
	/// </summary>
	protected virtual void Start()
	{
		transform.localScale = Vector3.one * 0.5f;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutElastic));
	}

	/// <summary>
	/// Shrinks away, then calls OnDialogCompleteClosed 0.3 s later; a dialog already closing
	/// ignores a second call, so OnDialogCompleteClosed runs once.
	/// </summary>
	public virtual void Close()
	{
		if (isClosing)
			return;

		isClosing = true;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
		Timer.Schedule(this, 0.3f, OnDialogCompleteClosed);
	}

	public virtual void OnDialogCompleteClosed()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// However the dialog goes, DialogController learns that it has closed.
	/// </summary>
	public virtual void OnDestroy()
	{
		DialogController.instance.OnDialogClosed(this);
	}
}
