namespace CALDEZO
{
	/// <summary>
	/// What a health change did, in the order of HealthEvents.HealthEventType; the default (Heal)
	/// is never a kill.
	/// </summary>
	public enum HealthChangeType
	{
		Heal,
		Damage,
		Replenish,
		Death,
		Revive,
		MaxChange
	}

	public enum HealthModifierType
	{
		Attacker,
		Healer
	}

	/// <summary>
	/// The outcome of a HealthModifer applied to a Health.
	/// </summary>
	public struct HealthModResult
	{
		public Health target;
		public HealthModifer modifier;
		public HealthChangeType modifyResults;
	}
}
