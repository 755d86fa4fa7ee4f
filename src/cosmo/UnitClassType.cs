namespace melritec.unity.cosmo
{
	// (int) indexes the PrefabsLibrary tables; the player classes are 0..5. Scout is Airplane.
	public enum UnitClassType
	{
		Airplane = 0,
		Scout = Airplane,
		MeleeTank = 1,
		RangeTank = 2,
		Fighter = 3,
		Arta = 4,
		Support = 5,
		LaserTuret = 6,
		GunTuret = 7,
		Transport = 8,
		Max
	}
}
