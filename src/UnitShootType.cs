namespace melritec.unity {
    /// <summary>
    /// Artillery fires over obstacles and needs no line of sight; the others do.
    /// </summary>
    public enum UnitShootType {
        None,
        Artillery
    }
}
