/*
 * Keeps the hexagon grid's per-cell state for a scene and answers spatial queries on it. Two grids
 * are kept in step: the map's CellsType holds each cell's obstacle kind, and m_objects holds which
 * BaseObject sits there. m_objectsPlain is a flat list of placed objects used for lookups by type.
 * AddObject, MoveObject and RemoveObject write both grids together, while the obstacle and misc
 * setters each touch one grid only. World positions convert to cell indexes through the origin
 * m_vect00, and path and area queries go to PathManager and HexagonMap before being turned into
 * indexes or world points.
 */
namespace melritec.unity {
    using UnityEngine;
    using System.Collections.Generic;

    public class BaseMapManager : MonoBehaviour {
        /// <summary>
        /// Set to the most recently awakened instance, so a second manager in the scene replaces
        /// the first.
        /// </summary>
        public static BaseMapManager BaseInstance;

        public GameObject lblPrefab;

        protected HexagonMap m_map;
        /// <summary>
        /// World position of the map origin. A cell's centre x is added to this x, while the map's
        /// y axis runs against world z, so world z is this z minus the centre's y.
        /// </summary>
        protected Vector3 m_vect00;
        protected PathManager m_path;
        protected BaseObject[,] m_objects;
        /// <summary>
        /// Per-cell marker kept apart from the obstacle grid; CanPassCell and the object methods
        /// never read it.
        /// </summary>
        protected MiscType[,] m_MiscObjects;
        protected List<BaseObject> m_objectsPlain;
        /// <summary>
        /// Height of the ground-level points returned by GetPositionByCellIndex; s_unitDefY
        /// replaces it for flying move types.
        /// </summary>
        protected static float s_defy = 0.02f;
        protected static float s_unitDefY = 0.6f;

        public int MapSizeX {
            get { return m_map.iCount; }
        }

        public int MapSizeY {
            get { return m_map.jCount; }
        }

        protected virtual void Awake() {
            BaseInstance = this;
        }

        /// <summary>
        /// Fills the obstacle grid from the scene; subclasses override it (MapManager reads the
        /// Tiles under "Ground").
        /// </summary>
        protected virtual void AddAll() {
        }

        /// <summary>
        /// Overwrites the cell's obstacle whatever it held, unlike AddObstacle. As with the other
        /// index methods, an index outside the grid throws IndexOutOfRangeException.
        /// </summary>
        public void SetCellObstacleType(Point idx, ObstacleType type) {
            m_map.CellsType[idx.X, idx.Y] = type;
        }

        public ObstacleType GetCellObstacleType(Point idx) {
            return m_map.CellsType[idx.X, idx.Y];
        }

        public void AddObstacle(Point idx, ObstacleType type) {
            // An existing obstacle is never replaced; the cell stays unchanged and an error is
            // logged.
            if (m_map.CellsType[idx.X, idx.Y] != ObstacleType.None) {
                Log.error("MapManager.AddObstacle: error, trying to place some obstacle (type={0}) to cell ({1},{2}) already contains obstacle (type={3})",
                          type, idx.X, idx.Y, m_map.CellsType[idx.X, idx.Y]);
                return;
            }
            m_map.CellsType[idx.X, idx.Y] = type;
        }

        public bool CheckObstacle(Point idx) {
            return m_map.CellsType[idx.X, idx.Y] != ObstacleType.None;
        }

        // NOTE: here we set state that cell is busy to users unit walk thrue it only, 
        // but place building here it will leave 
        public void SetMiscBusy(Point pt, MiscType state) {
            m_MiscObjects[pt.X, pt.Y] = state;
        }

        public bool GetMiscBusy(Point pt) {
            return (m_MiscObjects[pt.X, pt.Y] != MiscType.None);
        }

        public MiscType GetMiscType(Point pt) {
            return m_MiscObjects[pt.X, pt.Y];
        }

        /// <summary>
        /// Passability comes from the obstacle kind alone, so a placed object counts only through
        /// the ObstacleKind it wrote into CellsType.
        /// </summary>
        public bool CanPassCell(Point idx, UnitMoveType moveType) {
            return HexagonMap.CanPassCell(moveType, m_map.CellsType[idx.X, idx.Y]);
        }

        /// <summary>
        /// Only idx is checked for an existing object up front; for a building every MapPoints cell
        /// is then checked before any of them is written, so a clash leaves the grid as it was.
        /// </summary>
        public void AddObject(BaseObject obj, Point idx) {
            if (m_objects[idx.X, idx.Y] != null) {
                Log.error("MapManager.AddObject: error, trying to place some object to cell ({0},{1}) already contains other object", idx.X, idx.Y);
                return;
            }

            // A building fills its MapPoints, skipping Unspecified entries, and idx is only
            // recorded as its MapPosition. RemoveObject later requires m_objects at MapPosition to
            // be this building, so idx is expected to be one of its MapPoints.
            if (obj.objType == ObjectType.Building) {
                foreach (Point pt in ((BaseBuilding)obj).MapPoints) {
                    if (pt == Point.Unspecified) continue;
                    if (m_objects[pt.X, pt.Y] != null) {
                        Log.error("MapManager.AddObject: error, trying to place some Building object to cell ({0},{1}) already contains other object", pt.X, pt.Y);
                        return;
                    }
                }
                foreach (Point pt in ((BaseBuilding)obj).MapPoints) {
                    if (pt == Point.Unspecified) continue;
                    m_objects[pt.X, pt.Y] = obj;
                    m_map.CellsType[pt.X, pt.Y] = obj.ObstacleKind;
                }
            } else {
                // Any other object needs its cell free of both an object and an obstacle.
                if (m_map.CellsType[idx.X, idx.Y] != ObstacleType.None) {
                    Log.error("MapManager.AddObject: error, trying to place some object to cell ({0},{1}) already contains obstacle {2}", idx.X, idx.Y, m_map.CellsType[idx.X, idx.Y]);
                    return;
                }
                m_objects[idx.X, idx.Y] = obj;
                m_map.CellsType[idx.X, idx.Y] = obj.ObstacleKind;
            }
            // The Contains check keeps a single list entry per object if AddObject is called for
            // it again.
            if (!m_objectsPlain.Contains(obj))
                m_objectsPlain.Add(obj);
            obj.MapPosition = idx;
        }

        /// <summary>
        /// Uses the cell under the object's current transform position, so the transform moves
        /// first and the grids follow.
        /// </summary>
        public void MoveObject(BaseObject obj) {
            MoveObject(obj, GetCellIndexByPosition(obj.transform.position));
        }

        public void MoveObject(BaseObject obj, Point idxNew) {
            // The grid must hold this object at its recorded MapPosition; otherwise nothing
            // changes.
            if (m_objects[obj.MapPosition.X, obj.MapPosition.Y] != obj) {
                Log.error("MapManager.MoveObject: error, trying to move some object with incorrect position ({0},{1})", obj.MapPosition.X, obj.MapPosition.Y);
                return;
            }
            if (m_objects[idxNew.X, idxNew.Y] != null) {
                Log.error("MapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains other object",
                          obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y);
                return;
            }
            if (m_map.CellsType[idxNew.X, idxNew.Y] != ObstacleType.None) {
                Log.error("MapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains obstacle",
                          obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y);
                return;
            }
            // The old cell's obstacle is reset to None and the new cell gets the object's
            // ObstacleKind. Only the single MapPosition cell moves.
            m_objects[obj.MapPosition.X, obj.MapPosition.Y] = null;
            m_map.CellsType[obj.MapPosition.X, obj.MapPosition.Y] = ObstacleType.None;
            m_objects[idxNew.X, idxNew.Y] = obj;
            m_map.CellsType[idxNew.X, idxNew.Y] = obj.ObstacleKind;
            obj.MapPosition = idxNew;
        }

        public void RemoveObject(BaseObject obj) {
            if (m_objects[obj.MapPosition.X, obj.MapPosition.Y] != obj) {
                Log.error("MapManager.RemoveObject: error, trying to remove some object with incorrect position ({0},{1})", obj.MapPosition.X, obj.MapPosition.Y);
                return;
            }
            // MapPosition is cleared first and then, for a building, every MapPoints cell, so the
            // object and the obstacle kind are None across its whole footprint.
            m_objects[obj.MapPosition.X, obj.MapPosition.Y] = null;
            m_objectsPlain.Remove(obj);
            m_map.CellsType[obj.MapPosition.X, obj.MapPosition.Y] = ObstacleType.None;

            if (obj.objType == ObjectType.Building) {
                foreach (Point pt in ((BaseBuilding)obj).MapPoints) {
                    if (pt == Point.Unspecified) continue;
                    m_objects[pt.X, pt.Y] = null;
                    m_map.CellsType[pt.X, pt.Y] = ObstacleType.None;
                }
            }
        }

        public BaseObject GetObjectByCellIndex(Point idx) {
            return m_objects[idx.X, idx.Y];
        }

        /// <summary>
        /// Scans the flat list, so the result keeps insertion order and holds each object once. The
        /// list comes back empty when nothing matches.
        /// </summary>
        public List<BaseObject> GetObjectsByType(ObjectType objType) {
            List<BaseObject> result = new List<BaseObject>();
            foreach (BaseObject obj in m_objectsPlain) {
                if (obj.objType == objType) {
                    result.Add(obj);
                }
            }
            return result;
        }

        public int CellsDistance(Point p1, Point p2) {
            return HexagonMap.HexMapDistance(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Inverse of GetPositionByCellIndex. With m_vect00 at (10, 0, 20), the world point (13, y,
        /// 16) gives map coordinates (3, 4), and the height is ignored. Returns Unspecified when no
        /// cell contains the point.
        /// </summary>
        public Point GetCellIndexByPosition(Vector3 pos) {
            HexagonCell cell = m_map.FindCellByPosition(pos.x - m_vect00.x, m_vect00.z - pos.z);
            if (cell != null) return new Point(cell.I, cell.J);
            return Point.Unspecified;
        }

        public Vector3 GetPositionByCellIndex(Point idx) {
            // An index outside Cells yields the point (-1000, -1000, -1000) instead of throwing.
            if (idx.X < 0 || idx.Y < 0 || idx.X >= m_map.Cells.GetLength(0) || idx.Y >= m_map.Cells.GetLength(1))
                return new Vector3(-1000, -1000, -1000);

            HexagonCell cell = m_map.Cells[idx.X, idx.Y];
            // With m_vect00 at (10, 0, 20) and a cell centre of (3, 4), this gives (13, 0.02, 16).
            return new Vector3(m_vect00.x + cell.Center.x, s_defy, m_vect00.z - cell.Center.y);
        }

        public Vector3 GetPositionByCellIndex(Point idx, bool isFlyUnit) {
            if (idx.X < 0 || idx.Y < 0 || idx.X >= m_map.Cells.GetLength(0) || idx.Y >= m_map.Cells.GetLength(1))
                return new Vector3(-1000, -1000, -1000);

            HexagonCell cell = m_map.Cells[idx.X, idx.Y];
            // Both fly move types are placed at s_unitDefY (0.6) and every other type at 0.02.
            var y = isFlyUnit ? s_unitDefY : s_defy;
            return new Vector3(m_vect00.x + cell.Center.x, y, m_vect00.z - cell.Center.y);
        }

        /// <summary>
        /// Each path call, GetPathPosition included, overwrites the inputs and Steps of the shared
        /// PathManager.
        /// </summary>
        public Point[] GetPathCellIndex(Point start, Point finish, UnitMoveType moveType) {
            m_path.StartPointMap = start;
            m_path.TargetPointMap = finish;
            m_path.MoveType = moveType;
            m_path.Calculate();
            return m_path.Steps.ToArray();
        }

        /// <summary>
        /// GetPathPosition sets this to the finish cell's world point at flying or ground height.
        /// It is set before the path is calculated, even when no path is found.
        /// </summary>
        public Vector3 finalPosition;

        public Vector3[] GetPathPosition(Point start, Point finish, UnitMoveType moveType) {
            m_path.StartPointMap = start;
            m_path.TargetPointMap = finish;
            m_path.MoveType = moveType;
            finalPosition = GetPositionByCellIndex( finish, moveType == UnitMoveType.Fly || moveType == UnitMoveType.FlyButIgnoreUnits );
            m_path.Calculate();

            // Each step is converted at the same height as finalPosition. The array is empty when
            // Steps is empty.
            Vector3[] positions = new Vector3[m_path.Steps.Count];
            for (int i = 0; i < m_path.Steps.Count; ++i) {
                positions[i] = GetPositionByCellIndex(m_path.Steps[i], moveType == UnitMoveType.Fly || moveType == UnitMoveType.FlyButIgnoreUnits);
            }
            return positions;
        }

        public Vector3[] GetCellNeighbors(Point idx, int radius) {
            // GetCellArea decides which cells lie within the radius; this method only converts
            // each one to its world point at ground height, even for fliers.
            var cells = m_map.GetCellArea(idx.X, idx.Y, radius);
            Vector3[] cellPositionArray = new Vector3[cells.Count];
            for (int i = 0; i < cells.Count; ++i)
                cellPositionArray[i] = GetPositionByCellIndex(new Point(cells[i].I, cells[i].J));
            return cellPositionArray;
        }

        public Point[] GetCellNeighborsIndexes(Point idx, int radius) {
            var cells = m_map.GetCellArea(idx.X, idx.Y, radius);
            Point[] cellIndexArray = new Point[cells.Count];
            for (int i = 0; i < cells.Count; ++i)
                cellIndexArray[i] = new Point(cells[i].I, cells[i].J);
            return cellIndexArray;
        }

        public Vector3[] GetCellNeighborsReachable(Point idx, int radius, UnitMoveType moveType) {
            // Works like GetCellNeighbors, but the area comes from GetCellAreaReachable with
            // moveType. The points are still at ground height.
            var cells = m_map.GetCellAreaReachable(idx.X, idx.Y, radius, moveType);
            Vector3[] cellPositionArray = new Vector3[cells.Count];
            for (int i = 0; i < cells.Count; ++i)
                cellPositionArray[i] = GetPositionByCellIndex(new Point(cells[i].I, cells[i].J));
            return cellPositionArray;
        }

        public Point[] GetCellNeighborsIndexesReachable(Point idx, int radius, UnitMoveType moveType) {
            var cells = m_map.GetCellAreaReachable(idx.X, idx.Y, radius, moveType);
            Point[] cellIndexArray = new Point[cells.Count];
            for (int i = 0; i < cells.Count; ++i)
                cellIndexArray[i] = new Point(cells[i].I, cells[i].J);
            return cellIndexArray;
        }

        public Vector3[] GetCellNeighborsAttackable(Point idx, int radius, UnitShootType shootType) {
            List<HexagonCell> cells;
            // Artillery takes the plain area and skips the field-of-view query that every other
            // shoot type goes through in GetFovCellArea.
            if (shootType == UnitShootType.Artillery) cells = m_map.GetCellArea(idx.X, idx.Y, radius);
            else cells = m_map.GetFovCellArea(idx.X, idx.Y, radius, false, shootType);

            Vector3[] cellPositionArray = new Vector3[cells.Count];
            for (int i = 0; i < cells.Count; ++i)
                cellPositionArray[i] = GetPositionByCellIndex(new Point(cells[i].I, cells[i].J));
            return cellPositionArray;
        }

        public Point[] GetCellNeighborsIndexesAttackable(Point idx, int radius, UnitShootType shootType) {
            List<HexagonCell> cells;
            if (shootType == UnitShootType.Artillery) cells = m_map.GetCellArea(idx.X, idx.Y, radius);
            else cells = m_map.GetFovCellArea(idx.X, idx.Y, radius, false, shootType);

            Point[] cellIndexArray = new Point[cells.Count];
            for (int i = 0; i < cells.Count; ++i)
                cellIndexArray[i] = new Point(cells[i].I, cells[i].J);
            return cellIndexArray;
        }

        public bool CheckLOS(Point p1, Point p2, UnitShootType shootType) {
            return m_map.CellsHaveLOS(p1.X, p1.Y, p2.X, p2.Y, shootType);
        }

        public Point GetCellNeighbourReachable(Point idx, UnitMoveType moveType) {
            // Ground and Fly are swapped for their IgnoreUnits variants before the search; other
            // move types pass through unchanged.
            switch (moveType) {
                case UnitMoveType.Ground:
                    moveType = UnitMoveType.GroundButIgnoreUnits;
                    break;
                case UnitMoveType.Fly:
                    moveType = UnitMoveType.FlyButIgnoreUnits;
                    break;
                default:
                    break;
            }
            // Searches a radius of 3 and returns the first cell that GetCellAreaReachable lists,
            // or Unspecified when it lists none.
            List<HexagonCell> cells = m_map.GetCellAreaReachable(idx.X, idx.Y, 3, moveType);
            if (cells.Count > 0)
                return new Point(cells[0].I, cells[0].J);
            return Point.Unspecified;
        }
    }
}
