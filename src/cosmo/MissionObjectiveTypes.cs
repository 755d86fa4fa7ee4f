namespace melritec.unity.cosmo
{
	// The names are localisation keys (name + "Objective").
	public enum MissionObjectiveTypes
	{
		KillAll,
		Survive,
		SaveAllUnits,
		SaveAtLeastOneUnit,
		KillUnit,
		ReachPoint,
		DontLetReachPoint,
		DestroyBuilding,
		SaveAllBuildings,
		SaveAtLeastOneBuilding,
		Caravan,
		CaptureCube,
		CaptureFlag
	}
}
