using System;

public class YesNoDialog : Dialog
{
	public Action onYesClick;
	public Action onNoClick;

	/// <summary>
	/// Closes first, so an action may show the next dialog over this one.
	/// </summary>
	public void OnYesClick()
	{
		Close();
		onYesClick();
	}

	public void OnNoClick()
	{
		Close();
		onNoClick();
	}
}
