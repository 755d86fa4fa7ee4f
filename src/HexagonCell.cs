namespace melritec.unity {
    using UnityEngine;

    /// <summary>
    /// One cell of a HexagonMap: column I, row J, and its centre in map-local coordinates
    /// (x to the right, y downwards, origin at the top-left corner of the map's bounding box).
    /// </summary>
    public class HexagonCell {
        public int I;
        public int J;
        public Vector2 Center;

        public HexagonCell(int i, int j, Vector2 center) {
            I = i;
            J = j;
            Center = center;
        }
    }
}
