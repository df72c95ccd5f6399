/// <summary>
/// Codes of the strings files that ship in Resources/Languages.
/// </summary>
public enum LanguageCode
{
    EN
}
