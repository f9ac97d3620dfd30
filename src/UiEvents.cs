/// <summary>
/// The match overlays MatchUI and AchievementUI show; each AnimationHolder names its event.
/// </summary>
public enum UiEvents
{
    FingerDrag,
    StartTimer,
    Letterbox,
    StartToast,
    JawsToast,
    MinuteLeft,
    HalfMinuteLeft,
    TenLeft,
    FinalTimer,
    LastSeconds,
    TimesUp,
    NewJaws,
    KillShot,
    scoreUp,
    Disabled,
    DisabledTroll,
    RespawnIn,
    WinBoat,
    WinShark,
    FinishLeaderBoard,
    MatchPlacement,
    RewardedAdToast,
    Continue,
    Achievement
}
