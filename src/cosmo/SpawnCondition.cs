namespace melritec.unity.cosmo
{
	// RespawnPoint.UpdateRespawn: for EachRound..ThreeRounds the value is the wait in rounds; for
	// the Balance values the wait is |value| - 3.
	public enum SpawnCondition
	{
		Never = -2,
		Once = -1,
		EachRound = 0,
		OneRound = 1,
		TwoRounds = 2,
		ThreeRounds = 3,
		BalanceEachRound = -3,
		BalanceOneRound = -4,
		BalanceTwoRounds = -5,
		BalanceThreeRounds = -6,
		Damaged = 4
	}
}
