/*
 * Tells end-of-task callbacks whether a unit's shot or move finished.
 */
namespace melritec.unity {
    public enum TaskType {
        Shoot,
        Move
    }
}
