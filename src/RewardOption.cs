/// <summary>
/// Whether an achievement shows one reward model everywhere or a model per device (IosSkin, AndroidSkin).
/// </summary>
public enum RewardOption
{
    SameOnAllDevices,
    DeviceSpecific
}
