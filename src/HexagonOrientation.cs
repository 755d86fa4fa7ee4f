namespace melritec.unity {
    /// <summary>
    /// Flat: flat-topped hexes, columns along x, odd columns shifted half a row down.
    /// </summary>
    public enum HexagonOrientation {
        Flat
    }
}
