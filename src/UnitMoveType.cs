namespace melritec.unity {
    /// <summary>
    /// How an object moves over the map; HexagonMap.CanPassCell says which cells each one passes.
    /// </summary>
    public enum UnitMoveType {
        None,
        Ground,
        GroundButIgnoreUnits,
        Fly,
        FlyButIgnoreUnits
    }
}
