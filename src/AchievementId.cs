/// <summary>
/// The achievements; each name is also its text's term, Achievements/Txt_&lt;Id&gt;.
/// </summary>
public enum AchievementId
{
    FinishFirst,
    Experience1,
    Experience2,
    Experience3,
    Experience4,
    Experience5
}
