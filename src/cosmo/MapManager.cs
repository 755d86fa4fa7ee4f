/*
 * Builds the scene's hexagon grid. Awake sets the static instance and sizes the map, object and
 * misc arrays from GroundManager's mapSize. It then turns each Tile under "Ground" into an
 * obstacle type, records its own position as the grid origin and builds a PathManager over the
 * map. GetTile later reads tiles back from the array that AddAll collected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class MapManager : BaseMapManager
    {
        public static MapManager Instance;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;

            // GroundManager.Instance must already be set, and the float sizes are truncated, so a
            // mapSize of 10.9 gives 10 cells.
            m_map = new HexagonMap((int)GroundManager.Instance.mapSize.x, (int)GroundManager.Instance.mapSize.y, HexagonOrientation.Flat, 1.44f);
            m_objects = new BaseObject[(int)GroundManager.Instance.mapSize.x, (int)GroundManager.Instance.mapSize.y];
            m_MiscObjects = new MiscType[(int)GroundManager.Instance.mapSize.x, (int)GroundManager.Instance.mapSize.y];
            m_objectsPlain = new List<BaseObject>();
            AddAll();
            m_vect00 = transform.position;

            m_path = new PathManager(m_map);
        }

        /// <summary>
        /// Filled by AddAll and indexed by GetTile, so the tile order from GetComponentsInChildren
        /// must stay fixed.
        /// </summary>
        Tile[] m_TileMap;
        protected override void AddAll()
        {
            // Passing true also collects tiles on inactive children, so hidden tiles still shape
            // the grid.
            m_TileMap = GameObject.Find("Ground").GetComponentsInChildren<Tile>(true);
            foreach (Tile tile in m_TileMap) {
                // Other tileType values fall through with no case, and their cells keep whatever
                // obstacle type they already had.
                switch (tile.tileType) {
                    case TileType.Flyable:
                        SetCellObstacleType(tile.MapPosition, ObstacleType.Hole);
                        break;
                    case TileType.Unpassable:
                        SetCellObstacleType(tile.MapPosition, ObstacleType.Hill);
                        break;
                    case TileType.Passable:
                        SetCellObstacleType(tile.MapPosition, ObstacleType.None);
                        break;
                }
            }   
        }

        public Tile GetTile(int x, int y) {
            // Assumes tiles come back from GetComponentsInChildren in column order with mapSize.y
            // per column; x=2, y=3 on a map 10 high reads index 23.
            return m_TileMap[(int)(x * GroundManager.Instance.mapSize.y + y)];
        }
    }
}
