using UnityEngine;

namespace melritec.unity.cosmo
{
	// One hex tile under "Ground". MapPosition is stored, since the map reads it before its
	// origin is known.
	public class Tile : MonoBehaviour
	{
		public Point MapPosition;
		public TileType tileType;
	}
}
