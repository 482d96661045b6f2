/*
 * Builds the hex grid data at scene start. Awake sizes a flat HexagonMap and the object and misc
 * arrays from GroundManager's mapSize. AddAll then marks each Tile under the Ground object as
 * hill, hole or open, and only after that is the PathManager built on the finished map. Instance
 * is null to any script reading it before this Awake.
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
            
			// The int casts truncate mapSize components, so 20.7 becomes 20.
			m_map = new HexagonMap((int)GroundManager.Instance.mapSize.x, (int)GroundManager.Instance.mapSize.y, HexagonOrientation.Flat,1.44f);
            m_objects = new BaseObject[(int)GroundManager.Instance.mapSize.x, (int)GroundManager.Instance.mapSize.y];
			m_MiscObjects = new MiscType[(int)GroundManager.Instance.mapSize.x, (int)GroundManager.Instance.mapSize.y];
		    m_objectsPlain = new List<BaseObject>();
			
			AddAll();

            m_vect00 = this.transform.position;

            m_path = new PathManager(m_map);
        }

        protected override void AddAll()
        {
            // Passing true includes inactive tiles. Find returns null when no object is named
            // Ground.
            Tile[] tiles = GameObject.Find("Ground").GetComponentsInChildren<Tile>(true);

            foreach (Tile tile in tiles)
            {
                // Tile types without a case are skipped.
                switch (tile.tileType)
                {
                    case TileType.Unpassable:
                        SetCellObstacleType(tile.MapPosition, ObstacleType.Hill);
                        break;
                    case TileType.Flyable:
                        SetCellObstacleType(tile.MapPosition, ObstacleType.Hole);
                        break;
                    case TileType.Passable:
                        SetCellObstacleType(tile.MapPosition, ObstacleType.None);
                        break;
                }
            }
        }
    }
}
