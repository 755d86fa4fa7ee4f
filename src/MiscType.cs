namespace melritec.unity {
    /// <summary>
    /// What else marks a cell besides obstacles (BaseMapManager.SetMiscBusy). None is 0, the
    /// value of a cell nobody marked.
    /// </summary>
    public enum MiscType {
        None = 0,
        Bonus,
        Flag,
        RespawnPoint
    }
}
