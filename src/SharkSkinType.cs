/// <summary>
/// The shark skins; names are stored in the prefs ("SelectedSharkSkin") and name the Skins/Txt_SharkName terms.
/// </summary>
public enum SharkSkinType
{
    Jaws,
    MechaJaws,
    BattleScarred,
    Hammerhead,
    Goblin,
    Bull,
    Tiger,
    Thresher,
    Whale,
    Basking,
    DeviceJaws,
    Holo
}
