namespace melritec.unity {
    using System.Collections.Generic;

    /// <summary>
    /// Shortest paths on a HexagonMap (breadth-first search, every step costs 1). Set
    /// StartPointMap, TargetPointMap and MoveType, then Calculate. Steps runs from the target
    /// (Steps[0]) back to the start (the last entry), both included; it is empty when there is no
    /// path or either point is off the map, and holds the start alone when start equals target.
    ///
    /// Every cell after the start, the target included, must be passable for MoveType
    /// (HexagonMap.CanPassCell), the same rule as HexagonMap.GetCellAreaReachable. The start
    /// is exempt, since the mover itself stands there. So with Ground a cell holding a unit is
    /// no target, while GroundButIgnoreUnits reaches it (AIManager.GetPathToMoveTarget tries the
    /// two in that order, then the target's neighbours).
    /// </summary>
    public class PathManager {
        private HexagonMap m_map;
        private List<Point> m_steps = new List<Point>();

        public Point StartPointMap { get; set; }
        public Point TargetPointMap { get; set; }
        public UnitMoveType MoveType { get; set; }

        public List<Point> Steps {
            get { return m_steps; }
        }

        public PathManager(HexagonMap map) {
            m_map = map;
            StartPointMap = Point.Unspecified;
            TargetPointMap = Point.Unspecified;
        }

        public void Calculate() {
            m_steps = new List<Point>();
            Point start = StartPointMap;
            Point target = TargetPointMap;
            if (!m_map.IsInside(start.X, start.Y) || !m_map.IsInside(target.X, target.Y))
                return;
            if (start == target) {
                m_steps.Add(start);
                return;
            }
            if (!HexagonMap.CanPassCell(MoveType, m_map.CellsType[target.X, target.Y]))
                return;

            bool[,] seen = new bool[m_map.iCount, m_map.jCount];
            Point[,] from = new Point[m_map.iCount, m_map.jCount];
            Queue<Point> queue = new Queue<Point>();
            List<Point> neighbours = new List<Point>(6);
            seen[start.X, start.Y] = true;
            queue.Enqueue(start);
            bool found = false;
            while (queue.Count > 0 && !found) {
                Point cur = queue.Dequeue();
                m_map.GetNeighbours(cur.X, cur.Y, neighbours);
                foreach (Point n in neighbours) {
                    if (seen[n.X, n.Y]) continue;
                    if (!HexagonMap.CanPassCell(MoveType, m_map.CellsType[n.X, n.Y])) continue;
                    seen[n.X, n.Y] = true;
                    from[n.X, n.Y] = cur;
                    if (n == target) {
                        found = true;
                        break;
                    }
                    queue.Enqueue(n);
                }
            }
            if (!found) return;

            Point step = target;
            m_steps.Add(step);
            while (step != start) {
                step = from[step.X, step.Y];
                m_steps.Add(step);
            }
        }
    }
}
