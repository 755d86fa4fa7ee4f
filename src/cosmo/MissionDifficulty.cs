namespace melritec.unity.cosmo
{
	// Rows of PrefabsLibrary.difficultyAIPercentBonus; compared with < and >.
	public enum MissionDifficulty
	{
		Easy = 0,
		Normal = 1,
		Hard = 2
	}
}
