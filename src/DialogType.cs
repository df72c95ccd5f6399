/// <summary>
/// Indexes DialogController.baseDialogs.
/// </summary>
public enum DialogType
{
	StartLevel,
	EndLevel,
	BuyMoves,
	Shop,
	Pause,
	YesNo
}
