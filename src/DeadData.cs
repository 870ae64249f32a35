/// <summary>
/// Holds a hero damage value plus gold and critical damage modifiers, fixed after construction
/// because every setter is private.
/// </summary>
public class DeadData
{
	public double HeroDamage { get; private set; }
	public float GoldModifier { get; private set; }
	public float CriticalDamageModifier { get; private set; }

	public DeadData(double heroDamage, float goldModifier, float criticalDamageModifier)
	{
		HeroDamage = heroDamage;
		GoldModifier = goldModifier;
		CriticalDamageModifier = criticalDamageModifier;
	}
}
