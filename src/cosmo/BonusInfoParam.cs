namespace melritec.unity.cosmo
{
	// The effect of a bonus; the names are also localisation keys and pop-up text.
	// Max means "none, pick a random effect" and stays last.
	public enum BonusInfoParam
	{
		Heal = 0,
		Health = Heal,
		Reload,
		Nitro,
		Sniper,
		DoubleDamage,
		Explosion,
		Damage,
		Armageddon,
		Haste,
		Recharge,
		Repair,
		Suicide,
		Disarm,
		Max
	}
}
