/// <summary>
/// The match modes the lobby offers. Saved as an int under "SelectedGameMode" and passed as an int
/// by the mode buttons to Match.SetGameMode, so the order must stay.
/// </summary>
public enum GameMode
{
    SharkOnly,
    BoatOnly,
    Classic,
    Local,
    FreeForAll
}
