namespace melritec.unity.cosmo
{
	// MapManager.AddAll turns these into ObstacleType None, Hill and Hole.
	public enum TileType
	{
		Passable,
		Unpassable,
		Flyable
	}
}
