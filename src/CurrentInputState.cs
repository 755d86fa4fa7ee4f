/*
 * Input state: waiting, or a press made and not yet released.
 */
namespace melritec.unity {
    public enum CurrentInputState {
        WaitForInput,
        FirstClick
    }
}
