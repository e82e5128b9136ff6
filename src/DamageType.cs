/// <summary>
/// Labels for the kinds of damage or effect a hit carries.
/// </summary>
public enum DamageType {
	Default,
	Shield,
	Smash,
	Pull,
	Heal,
	Taunt,
	Throw,
	Fire
}
