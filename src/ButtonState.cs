namespace melritec.unity {
    // (int) indexes ButtonController.buttonStates; normal must be 0.
    public enum ButtonState {
        normal = 0,
        disabled = 1,
        pushed = 2
    }
}
