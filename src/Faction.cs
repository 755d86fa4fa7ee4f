namespace melritec.unity {
    // (int) indexes SceneManager.factions: 0 is the player, 1 the AI. The player side is
    // spelled four ways in the code, all the same value.
    public enum Faction {
        Self = 0,
        Player = 0,
        Human = 0,
        User = 0,
        AI = 1
    }
}
