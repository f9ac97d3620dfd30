/// <summary>
/// The boat skins; names are stored in the prefs ("SelectedBoatSkin") and name the Skins/Txt_BoatName terms.
/// </summary>
public enum BoatSkinType
{
    RedFishingBoat,
    MotorBoat,
    RacingBoat,
    SailBoat,
    PolynesianBoat,
    Submarine,
    BrodyBoat,
    HooperBoat,
    PoliceBoat,
    HunterBoat,
    RiverBoat
}
