/*
 * Three states: InProgress is 0 and the default, then Succeeded, Failed.
 */
namespace melritec.unity.cosmo
{
	public enum MissionObjectiveStatus
	{
		InProgress = 0,
		Succeeded,
		Failed
	}
}
