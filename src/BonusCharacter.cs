/// <summary>
/// The bonus boat's captain; the first three values are rolled at random.
/// </summary>
public enum BonusCharacter
{
    Brody,
    Hooper,
    Quint
}
