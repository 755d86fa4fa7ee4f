/*
 * Exposes three mutable static vectors shared game-wide: one world position and two horizontal
 * directions.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
	public static class Constants
	{
		public static Vector3 sEndOfWorldPos = new Vector3(0f, 100f, 0f);
		public static Vector3 sUpDirection = new Vector3(0.8f, 0f, -0.6f);
		public static Vector3 sDownDirection = new Vector3(-0.7f, 0f, 0.7f);
	}
}
