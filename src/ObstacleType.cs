namespace melritec.unity {
    /// <summary>
    /// What stands in a map cell (HexagonMap.CellsType). None is 0, so cells nobody set are free.
    /// Hole: flyers cross it, ground units do not. Hill: blocks ground units and sight, flyers
    /// cross it. UnitFly and Unit: a flying or a ground unit stands there; only the
    /// "ButIgnoreUnits" move types pass it.
    /// </summary>
    public enum ObstacleType {
        None = 0,
        Hole,
        Hill,
        UnitFly,
        Unit
    }
}
