namespace melritec.unity {
    using System;

    /// <summary>
    /// A cell index of the hex map: X is the column (HexagonCell.I), Y the row (HexagonCell.J).
    /// Compared by value; Unspecified (-1,-1) is the "no cell" mark and lies outside every map.
    /// </summary>
    [Serializable]
    public struct Point {
        public int X;
        public int Y;

        public static readonly Point Unspecified = new Point(-1, -1);
        public static readonly Point Zero = new Point(0, 0);

        public Point(int x, int y) {
            X = x;
            Y = y;
        }

        public static bool operator ==(Point a, Point b) {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point a, Point b) {
            return !(a == b);
        }

        public static Point operator +(Point a, Point b) {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        public override bool Equals(object obj) {
            if (!(obj is Point)) return false;
            return this == (Point)obj;
        }

        public override int GetHashCode() {
            return (X * 397) ^ Y;
        }

        public override string ToString() {
            return string.Format("({0}, {1})", X, Y);
        }
    }
}
