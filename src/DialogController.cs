using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogController : MonoBehaviour
{
	public static DialogController instance;

	/// <summary>
	/// Dialog prefabs indexed by DialogType.
	/// </summary>
	public Dialog[] baseDialogs;

	private Dialog current;
	private Stack<Dialog> hidden = new Stack<Dialog>();

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// A new dialog of the type under this controller, active, for the caller to set up and show.
	/// </summary>
	public Dialog GetDialog(DialogType type)
	{
		Dialog dialog = Instantiate(baseDialogs[(int)type]);
		dialog.transform.SetParent(transform);
		return dialog;
	}

	public void ShowDialog(DialogType type, DialogShow show)
	{
		ShowDialog(GetDialog(type), show);
	}

	/// <summary>
	/// REPLACE_CURRENT closes the dialog showing; STACK hides it until the new one has closed.
	/// </summary>
	public void ShowDialog(Dialog dialog, DialogShow show)
	{
		if (current != null)
		{
			if (show == DialogShow.STACK)
			{
				current.gameObject.SetActive(false);
				hidden.Push(current);
			}
			else
			{
				current.Close();
			}
		}

		current = dialog;
		dialog.gameObject.SetActive(true);
	}

	public bool IsDialogShowing()
	{
		return current != null;
	}

	public void ShowYesNoDialog(string title, string message, Action onYes, Action onNo, DialogShow show)
	{
		YesNoDialog dialog = (YesNoDialog)GetDialog(DialogType.YesNo);
		dialog.title.SetText(title);
		dialog.message.SetText(message);
		dialog.onYesClick = onYes;
		dialog.onNoClick = onNo;
		ShowDialog(dialog, show);
	}

	/// <summary>
	/// Called by a dialog that has gone; when it was the one showing, the dialog it hid shows again.
	/// </summary>
	public void OnDialogClosed(Dialog dialog)
	{
		if (dialog != current)
			return;

		current = hidden.Count > 0 ? hidden.Pop() : null;
		if (current != null)
			current.gameObject.SetActive(true);
	}
}
