namespace melritec.unity {
    using System;
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// A rectangular map of flat-topped hexes with its obstacle grid.
    ///
    /// Geometry: cellSize is the outer radius R (centre to corner). Column I runs along x, row J
    /// along y (downwards), and odd columns sit half a row lower ("odd-q"). The map-local origin is
    /// the top-left corner of the bounding box of cell (0,0), so
    ///     Center(i, j) = (1.5 R i + R,  sqrt(3) R (j + 0.5 (i &amp; 1)) + sqrt(3)/2 R).
    /// FindCellByPosition is the exact inverse: the nearest hex centre, found by cube rounding.
    /// Distances, areas and lines work in cube coordinates (x = i, z = j - (i - (i &amp; 1)) / 2).
    ///
    /// CellsType holds what stands in each cell; BaseMapManager writes tiles, units and buildings
    /// into it, and CanPassCell says who passes what.
    /// </summary>
    public class HexagonMap {
        static readonly double s_sqrt3 = Math.Sqrt(3.0);

        // The six cube directions (x, y, z), x + y + z = 0.
        static readonly int[,] s_cubeDirections = {
            { 1, -1, 0 }, { 1, 0, -1 }, { 0, 1, -1 }, { -1, 1, 0 }, { -1, 0, 1 }, { 0, -1, 1 }
        };

        public int iCount { get; private set; }
        public int jCount { get; private set; }

        public ObstacleType[,] CellsType;
        public HexagonCell[,] Cells;

        private float m_cellSize;

        /// <summary>
        /// Only Flat exists, so orientation changes nothing.
        /// </summary>
        public HexagonMap(int iCount, int jCount, HexagonOrientation orientation, float cellSize) {
            this.iCount = iCount;
            this.jCount = jCount;
            m_cellSize = cellSize;

            CellsType = new ObstacleType[iCount, jCount];
            Cells = new HexagonCell[iCount, jCount];
            for (int i = 0; i < iCount; ++i) {
                for (int j = 0; j < jCount; ++j) {
                    float x = (float)(1.5 * cellSize * i + cellSize);
                    float y = (float)(s_sqrt3 * cellSize * (j + 0.5 * (i & 1)) + s_sqrt3 / 2.0 * cellSize);
                    Cells[i, j] = new HexagonCell(i, j, new Vector2(x, y));
                }
            }
        }

        /// <summary>
        /// The cell whose hexagon holds the map-local point (x right, y down); null outside the map.
        /// </summary>
        public HexagonCell FindCellByPosition(float x, float y) {
            double px = x - m_cellSize;
            double py = y - s_sqrt3 / 2.0 * m_cellSize;
            double q = (2.0 / 3.0 * px) / m_cellSize;
            double r = (-1.0 / 3.0 * px + s_sqrt3 / 3.0 * py) / m_cellSize;

            int cx, cz;
            CubeRound(q, -q - r, r, out cx, out cz);
            int i = cx;
            int j = cz + (cx - (cx & 1)) / 2;
            if (!IsInside(i, j)) return null;
            return Cells[i, j];
        }

        /// <summary>
        /// Every map cell at hex distance 1..radius from (i, j); the centre itself is not included
        /// (ActiveButton.Explosion damages it separately).
        /// </summary>
        public List<HexagonCell> GetCellArea(int i, int j, int radius) {
            List<HexagonCell> result = new List<HexagonCell>();
            if (radius < 1) return result;
            for (int ci = Math.Max(0, i - radius); ci <= Math.Min(iCount - 1, i + radius); ++ci) {
                for (int cj = Math.Max(0, j - radius); cj <= Math.Min(jCount - 1, j + radius); ++cj) {
                    int d = HexMapDistance(i, j, ci, cj);
                    if (d >= 1 && d <= radius)
                        result.Add(Cells[ci, cj]);
                }
            }
            return result;
        }

        /// <summary>
        /// The cells a unit of moveType standing at (i, j) can move to in at most radius steps:
        /// a breadth-first search through cells that CanPassCell allows, keeping only the cells
        /// it can stop on (ObstacleType.None, as MoveObject demands). The start cell is not
        /// included; the list is ordered by step count, nearest first.
        /// </summary>
        public List<HexagonCell> GetCellAreaReachable(int i, int j, int radius, UnitMoveType moveType) {
            List<HexagonCell> result = new List<HexagonCell>();
            if (!IsInside(i, j) || radius < 1) return result;

            int[,] steps = new int[iCount, jCount];
            for (int a = 0; a < iCount; ++a)
                for (int b = 0; b < jCount; ++b)
                    steps[a, b] = -1;

            Queue<Point> queue = new Queue<Point>();
            List<Point> neighbours = new List<Point>(6);
            steps[i, j] = 0;
            queue.Enqueue(new Point(i, j));
            while (queue.Count > 0) {
                Point cur = queue.Dequeue();
                int curSteps = steps[cur.X, cur.Y];
                if (curSteps >= radius) continue;
                GetNeighbours(cur.X, cur.Y, neighbours);
                foreach (Point n in neighbours) {
                    if (steps[n.X, n.Y] >= 0) continue;
                    if (!CanPassCell(moveType, CellsType[n.X, n.Y])) continue;
                    steps[n.X, n.Y] = curSteps + 1;
                    queue.Enqueue(n);
                    if (CellsType[n.X, n.Y] == ObstacleType.None)
                        result.Add(Cells[n.X, n.Y]);
                }
            }
            return result;
        }

        /// <summary>
        /// The cells within radius of (i, j) that have line of sight from it (CellsHaveLOS); the
        /// centre only when includeCenter is set.
        /// </summary>
        public List<HexagonCell> GetFovCellArea(int i, int j, int radius, bool includeCenter, UnitShootType shootType) {
            List<HexagonCell> result = new List<HexagonCell>();
            if (includeCenter && IsInside(i, j))
                result.Add(Cells[i, j]);
            foreach (HexagonCell cell in GetCellArea(i, j, radius)) {
                if (CellsHaveLOS(i, j, cell.I, cell.J, shootType))
                    result.Add(cell);
            }
            return result;
        }

        /// <summary>
        /// Artillery always has line of sight. Otherwise the cells on the hex line between the two
        /// centres, both ends excluded, must not block sight (Hill or a unit; holes do not). Where
        /// the line runs exactly along a cell edge, either side being clear is enough, so the
        /// answer is the same both ways round. False when either cell is off the map.
        /// </summary>
        public bool CellsHaveLOS(int i1, int j1, int i2, int j2, UnitShootType shootType) {
            if (shootType == UnitShootType.Artillery) return true;
            if (!IsInside(i1, j1) || !IsInside(i2, j2)) return false;

            int n = HexMapDistance(i1, j1, i2, j2);
            if (n <= 1) return true;

            int ax, ay, az, bx, by, bz;
            ToCube(i1, j1, out ax, out ay, out az);
            ToCube(i2, j2, out bx, out by, out bz);

            for (int side = 1; side >= -1; side -= 2) {
                // The same small shift on both ends moves the whole segment off the cell edges.
                double ex = 1e-6 * side, ey = 2e-6 * side, ez = -3e-6 * side;
                bool clear = true;
                for (int k = 1; k < n && clear; ++k) {
                    double t = (double)k / n;
                    int cx, cz;
                    CubeRound(ax + (bx - ax) * t + ex, ay + (by - ay) * t + ey, az + (bz - az) * t + ez, out cx, out cz);
                    int ci = cx;
                    int cj = cz + (cx - (cx & 1)) / 2;
                    if (IsInside(ci, cj) && BlocksSight(CellsType[ci, cj]))
                        clear = false;
                }
                if (clear) return true;
            }
            return false;
        }

        /// <summary>
        /// Ground: free cells only. GroundButIgnoreUnits: also cells holding a unit. Fly: free
        /// cells, holes and hills (flyers pass over them), but not other units.
        /// FlyButIgnoreUnits: all of these. None: nothing.
        /// </summary>
        public static bool CanPassCell(UnitMoveType moveType, ObstacleType cellType) {
            switch (moveType) {
                case UnitMoveType.Ground:
                    return cellType == ObstacleType.None;
                case UnitMoveType.GroundButIgnoreUnits:
                    return cellType == ObstacleType.None || cellType == ObstacleType.UnitFly || cellType == ObstacleType.Unit;
                case UnitMoveType.Fly:
                    return cellType == ObstacleType.None || cellType == ObstacleType.Hole || cellType == ObstacleType.Hill;
                case UnitMoveType.FlyButIgnoreUnits:
                    return cellType == ObstacleType.None || cellType == ObstacleType.Hole || cellType == ObstacleType.Hill
                        || cellType == ObstacleType.UnitFly || cellType == ObstacleType.Unit;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The number of steps between two cells.
        /// </summary>
        public static int HexMapDistance(int i1, int j1, int i2, int j2) {
            int ax, ay, az, bx, by, bz;
            ToCube(i1, j1, out ax, out ay, out az);
            ToCube(i2, j2, out bx, out by, out bz);
            return (Math.Abs(ax - bx) + Math.Abs(ay - by) + Math.Abs(az - bz)) / 2;
        }

        internal bool IsInside(int i, int j) {
            return i >= 0 && j >= 0 && i < iCount && j < jCount;
        }

        /// <summary>
        /// Fills result with the map cells next to (i, j).
        /// </summary>
        internal void GetNeighbours(int i, int j, List<Point> result) {
            result.Clear();
            int x, y, z;
            ToCube(i, j, out x, out y, out z);
            for (int d = 0; d < 6; ++d) {
                int nx = x + s_cubeDirections[d, 0];
                int nz = z + s_cubeDirections[d, 2];
                int ni = nx;
                int nj = nz + (nx - (nx & 1)) / 2;
                if (IsInside(ni, nj))
                    result.Add(new Point(ni, nj));
            }
        }

        static bool BlocksSight(ObstacleType cellType) {
            return cellType == ObstacleType.Hill || cellType == ObstacleType.UnitFly || cellType == ObstacleType.Unit;
        }

        static void ToCube(int i, int j, out int x, out int y, out int z) {
            x = i;
            z = j - (i - (i & 1)) / 2;
            y = -x - z;
        }

        static void CubeRound(double x, double y, double z, out int rx, out int rz) {
            double fx = Math.Round(x);
            double fy = Math.Round(y);
            double fz = Math.Round(z);
            double dx = Math.Abs(fx - x);
            double dy = Math.Abs(fy - y);
            double dz = Math.Abs(fz - z);
            if (dx > dy && dx > dz) fx = -fy - fz;
            else if (dy <= dz) fz = -fx - fy;
            rx = (int)fx;
            rz = (int)fz;
        }
    }
}
