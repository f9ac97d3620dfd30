/// <summary>
/// Marks the real-money store service.
/// </summary>
public interface IPurchasing
{
}
