namespace melritec.unity.cosmo
{
	// (int) indexes the six unit parameter slots (PrefabsLibrary.maxParamsValues, BaseUnit bonuses).
	public enum UnitInfoParams
	{
		Health = 0,
		Damage = 1,
		AttackRange = 2,
		MoveRange = 3,
		Ammo = 4,
		RestoreHP = 5
	}
}
