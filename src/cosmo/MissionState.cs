namespace melritec.unity.cosmo
{
	// Each value is the number of stars won.
	public enum MissionState
	{
		NotPlayd = 0,
		OneStar = 1,
		TwoStar = 2,
		ThreeStar = 3
	}
}
