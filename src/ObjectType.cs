/*
 * Kind of a map object; Unknown is the default value 0.
 */
namespace melritec.unity {
    public enum ObjectType {
        Unknown,
        Unit,
        Building
    }
}
