using UnityEngine;

namespace Host
{
    // The assets that the scenes' inspector fields point at, made once as blank placeholders
    // that carry the project's components with plain values.
    public static partial class Assets
    {
        public static void Build()
        {
        }
    }
}
