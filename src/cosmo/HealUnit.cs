using UnityEngine;

namespace melritec.unity.cosmo
{
	// The Support class: heals a neighbouring friendly unit by addHP after it shoots or moves.
	public class HealUnit : Unit
	{
		public int addHP;

		// The damage of the last shot; kept for the support logic, not read in the game.
		public static int SupportDemage { get; set; }

		public void RestoreUnit(Unit target)
		{
			if (target == null || target.IsDead)
				return;

			int restored = Mathf.Min(addHP, target.health - target.CurHealth);
			if (restored <= 0)
				return;

			target.AddHP(restored);
			target.ShowPopUpText("+" + restored, Color.green);
		}
	}
}
