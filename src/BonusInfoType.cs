namespace melritec.unity {
    // The visible kind of a map pickup. (int)type indexes BonusManager.Bonuses, so real kinds
    // are 0..Bonuses.Length-1 in prefab order; only Atention may hide a negative effect.
    // Max means "random kind" and stays last.
    public enum BonusInfoType {
        Atention = 0,
        Max
    }
}
