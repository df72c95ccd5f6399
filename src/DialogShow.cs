/// <summary>
/// Chooses whether a new dialog closes the one showing or hides it.
/// </summary>
public enum DialogShow
{
	REPLACE_CURRENT,
	STACK
}
