/*
 * Values run InProgress 0, Win 1, Lose 2; the default is InProgress.
 */
namespace melritec.unity.cosmo
{
	public enum MissionStatus
	{
		InProgress = 0,
		Win,
		Lose
	}
}
