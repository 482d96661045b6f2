/*
 * Keeps the per-cell state of a hexagon map and answers position, path and area queries over it.
 * Each cell has an entry in m_objects (which unit or building stands there) and in the map's
 * CellsType (its obstacle kind), plus a misc-effect entry in m_MiscObjects. AddObject, MoveObject
 * and RemoveObject update m_objects and CellsType together, so a cell holding an object carries
 * that object's ObstacleKind and later placements are refused. World positions and cell indices
 * are converted using m_vect00 as origin, with the z axis flipped. Path and area queries go to
 * PathManager and HexagonMap, and their cells are returned as indices or world positions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
    /**
	 * 地圖資訊、路線計算，與操作
	 */
	public class BaseMapManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so the last instance to awaken replaces any earlier one.
		/// </summary>
		public static BaseMapManager BaseInstance;//全域變數
		/// <summary>
		/// World Y given to ground units by GetPositionByCellIndex.
		/// </summary>
		protected static float s_defy = 0.02f;//基礎高度 單位
        /// <summary>
        /// World Y given to flying units by GetPositionByCellIndex.
        /// </summary>
        protected static float s_unitDefY = 0.6f;//在地圖上的單位 預設高度
        
		public GameObject lblPrefab;//地圖上的數字UI prefab
		
		/// <summary>
		/// Its CellsType grid is read and written by every obstacle check and placement here,
		/// indexed as [X, Y] with no bounds check in these methods.
		/// </summary>
		protected HexagonMap m_map;//地圖資訊中心
		/// <summary>
		/// World x = m_vect00.x + cell.Center.x and world z = m_vect00.z - cell.Center.y.
		/// </summary>
		protected Vector3 m_vect00;//地圖上第一個六邊形的世界座標
		/// <summary>
		/// Shared by both path queries: each call overwrites its start, target and move type before
		/// Calculate and then reads Steps.
		/// </summary>
		protected PathManager m_path;//路經演算用
		/// <summary>
		/// A building fills the entry of every cell in its MapPoints.
		/// </summary>
		protected BaseObject[,] m_objects;//地圖單位
		protected MiscType[,] m_MiscObjects;//地圖上 背景 種類
		/// <summary>
		/// Holds each placed object once, however many cells it covers; GetObjectsByType scans it.
		/// </summary>
		protected List<BaseObject> m_objectsPlain;
		
		/// <summary>
		/// Written by GetPathPosition with the world position of the target cell; GetPathCellIndex
		/// leaves it alone.
		/// </summary>
		public Vector3 finalPosition;

		/**
		 * 初始化
		 */
		protected virtual void Awake ()
		{
			BaseInstance = this;
		}

		/**
		 * 放入地圖上的固定障礙 (the level's tiles); the base map has none
		 */
		protected virtual void AddAll ()
		{
		}

        /**
         * 設置地圖屬性
         */
        public void SetCellObstacleType(Point idx, ObstacleType type)
        {
            // Overwrites whatever is there, unlike AddObstacle.
            m_map.CellsType[idx.X, idx.Y] = type;
        }
        /**
         * 取得六邊形上的屬性
         */
        public ObstacleType GetCellObstacleType(Point idx)
        {
            return m_map.CellsType[idx.X, idx.Y];
        }
        /**
         * 加上阻礙物
         */
		public void AddObstacle (Point idx, ObstacleType type)
        {
			// An obstacle kind written by a placed object also blocks this; the call only logs and
			// returns.
			if (m_map.CellsType [idx.X, idx.Y] != ObstacleType.None) {
				Log.error ("MapManager.AddObstacle: error, trying to place some obstacle (type={0}) to cell ({1},{2}) already contains obstacle (type={3})", 
			          type, idx.X, idx.Y, m_map.CellsType [idx.X, idx.Y]);
				return;
			}
			m_map.CellsType [idx.X, idx.Y] = type;
		}
        /**
         * 檢查是否有障礙物
         */
		public bool CheckObstacle (Point idx)
        {
			// Any kind other than None counts, including kinds written by placed objects.
			return m_map.CellsType [idx.X, idx.Y] != ObstacleType.None;
		}
        /**
         * 顯示地圖特效，小幫手
         * MiscType請到BaseMisc.cs查看
         */
		public void SetMiscBusy (Point pt, MiscType state)
		{
			// Setting MiscType.None clears the effect, so GetMiscBusy turns false again.
			m_MiscObjects[pt.X, pt.Y] = state;
		}
        /**
         * 是否有地圖特效，小幫手
         * MiscType請到BaseMisc.cs查看
         */
		public bool GetMiscBusy(Point pt)
        {
			return m_MiscObjects[pt.X, pt.Y] != MiscType.None;
		}
        /**
         * 取得地圖特效
         * MiscType請到BaseMisc.cs查看
         */
        public MiscType GetMiscType(Point pt)
        {
            return m_MiscObjects[pt.X, pt.Y];
        }
        /**
         * 是否能通過
         */
		public bool CanPassCell (Point idx, UnitMoveType moveType)
        {
			return HexagonMap.CanPassCell(moveType, m_map.CellsType [idx.X, idx.Y]);
		}
        /**
         * 加入單位
         * obj: 單位
         * idx: 加在哪裡
         */
		public void AddObject (BaseObject obj, Point idx)
        {
			// The idx cell is checked for every object type, buildings included.
			if (m_objects[idx.X, idx.Y] != null) {
				Log.error ("MapManager.AddObject: error, trying to place some object to cell ({0},{1}) already contains other object",
				          idx.X, idx.Y);
				return;
			}
			// A building takes the cells in its MapPoints, and their obstacle kinds are
			// overwritten without the obstacle check used for other objects.
			if (obj.objType == ObjectType.Building) {
				// every cell of the building must be free before any is taken
				if (System.Array.Exists(((BaseBuilding) obj).MapPoints, p => p != Point.Unspecified && m_objects[p.X, p.Y] != null)) {
					Log.error ("MapManager.AddObject: error, trying to place some Building object to cells already containing other object");
					return;
				}
				// Entries equal to Point.Unspecified are skipped here as in the free-cell check
				// above.
				foreach (Point p in ((BaseBuilding) obj).MapPoints) {
					if (p == Point.Unspecified) {
						continue;
					}
					if (m_objects[p.X, p.Y] != null) {
						Log.error ("MapManager.AddObject: error, trying to place some Building object to cell ({0},{1}) already contains other object",
						          p.X, p.Y);
						return;
					}
					m_objects[p.X, p.Y] = obj;
					m_map.CellsType[p.X, p.Y] = obj.ObstacleKind;
				}
				
			} else {
				// Other objects need a cell that is both empty and free of obstacles.
				if (m_map.CellsType [idx.X, idx.Y] != ObstacleType.None) {
					Log.error ("MapManager.AddObject: error, trying to place some object to cell ({0},{1}) already contains obstacle {2}",
				          idx.X, idx.Y, m_map.CellsType [idx.X, idx.Y]);
					return;
				}
				m_objects[idx.X, idx.Y] = obj;
				m_map.CellsType [idx.X, idx.Y] = obj.ObstacleKind;
			}
			// Keeps the list free of duplicates if the same object is added again.
			if (!m_objectsPlain.Contains (obj)) {
				m_objectsPlain.Add (obj);
			}
			// MoveObject and RemoveObject find the object through this cell, so for a building it
			// is idx, not a MapPoints entry.
			obj.MapPosition = idx;
		}
        /**
         * 移動單位
         */
		public void MoveObject (BaseObject obj)
        {
			// Moves the map record to the cell under the object's current transform.
			MoveObject (obj, GetCellIndexByPosition (obj.transform.position));
		}
        /**
         * 移動單位
         */
        public void MoveObject(BaseObject obj, Point idxNew)
        {
            // The recorded cell must still hold this object, or the grids and MapPosition have
            // drifted apart.
            if (m_objects[obj.MapPosition.X, obj.MapPosition.Y] != obj)
            {
                Log.error ("MapManager.MoveObject: error, trying to move some object with incorrect position ({0},{1})",
			          obj.MapPosition.X, obj.MapPosition.Y);
                return;
            }
            // The target must hold no object and, next, no obstacle; either one aborts with
            // nothing changed.
            if (m_objects[idxNew.X, idxNew.Y] != null)
            {
                Log.error ("MapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains other object",
			          obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y);
                return;
            }
            if (m_map.CellsType [idxNew.X, idxNew.Y] != ObstacleType.None)
            {
                Log.error ("MapManager.MoveObject: error, trying to move some object from ({0},{1}) to cell ({2},{3}) already contains obstacle",
			          obj.MapPosition.X, obj.MapPosition.Y, idxNew.X, idxNew.Y);
                return;
            }
            // The old cell is reset to None, so the object's obstacle kind moves with it.
            m_objects[obj.MapPosition.X, obj.MapPosition.Y] = null;
            m_map.CellsType [obj.MapPosition.X, obj.MapPosition.Y] = ObstacleType.None;
            m_objects[idxNew.X, idxNew.Y] = obj;
            m_map.CellsType [idxNew.X, idxNew.Y] = obj.ObstacleKind;
            obj.MapPosition = idxNew;
        }
        /**
         * 移除物件
         */
		public void RemoveObject (BaseObject obj)
        {
			// Same check as in MoveObject: the object must be at its recorded cell.
			if (m_objects[obj.MapPosition.X, obj.MapPosition.Y] != obj) {
				Log.error ("MapManager.RemoveObject: error, trying to remove some object with incorrect position ({0},{1})",
			          obj.MapPosition.X, obj.MapPosition.Y);
				return;
			}
			m_objects[obj.MapPosition.X, obj.MapPosition.Y] = null;
			m_objectsPlain.Remove (obj);
			// For a building, the cell at MapPosition is cleared first and then every MapPoints
			// cell.
			m_map.CellsType [obj.MapPosition.X, obj.MapPosition.Y] = ObstacleType.None;
			if (obj.objType == ObjectType.Building) {
				foreach (Point p in ((BaseBuilding) obj).MapPoints) {
					if (p == Point.Unspecified) {
						continue;
					}
					m_objects[p.X, p.Y] = null;
					m_map.CellsType[p.X, p.Y] = ObstacleType.None;
				}
			}
		}
        /**
         * 取得地圖上物件
         */
        public BaseObject GetObjectByCellIndex(Point idx)
        {
            // Null when the cell is empty.
            return m_objects[idx.X, idx.Y];
        }
        /**
         * 取得地圖上物件（ByObjectType 取得物件）
         */
        public List<BaseObject> GetObjectsByType(ObjectType objType)
        {
            // A new list on each call, in the order objects were placed.
            List<BaseObject> list = new List<BaseObject>();
            foreach (BaseObject obj in m_objectsPlain)
            {
                if (obj.objType != objType)
                {
                    continue;
                }
                list.Add(obj);
            }
            return list;
        }
        /**
         * 取得地圖上物件間距離
         */
        public int CellsDistance(Point p1, Point p2)
        {
            return HexagonMap.HexMapDistance(p1.X, p1.Y, p2.X, p2.Y);
        }
        /**
         * 取得地圖上物件，位於哪個六邊形上
         */
		public Point GetCellIndexByPosition (Vector3 pos)
        {
			// Position relative to the origin, with z reversed. Example: m_vect00 (10,0,20) and
			// pos (13,0,15) look up (3,5).
			HexagonCell cell = m_map.FindCellByPosition(pos.x - m_vect00.x, m_vect00.z - pos.z);
			// Positions outside every cell give Point.Unspecified.
			return cell != null ? new Point(cell.I, cell.J) : Point.Unspecified;
		}
        /**
         * 取得該六邊形，座標（世界座標）
         */
        public Vector3 GetPositionByCellIndex(Point idx, bool isFlyUnit = false)
        {
            // Out-of-range indices return (-1000,-1000,-1000) instead of throwing.
            if (idx.X < 0 || idx.Y < 0 || idx.X >= m_map.Cells.GetLength(0) || idx.Y >= m_map.Cells.GetLength(1))
            {
                return new Vector3(-1000, -1000, -1000);//空格
            }
			HexagonCell cell = m_map.Cells[idx.X, idx.Y];
            // Example: origin (10,0,20) and Center (3,5) give ground (13,0.02,15) or flying
            // (13,0.6,15).
            return isFlyUnit ? /* 飛行單位的情況 */ new Vector3(m_vect00.x + cell.Center.x, s_unitDefY, m_vect00.z - cell.Center.y) : /* 地面單位的情況 */ new Vector3(m_vect00.x + cell.Center.x, s_defy, m_vect00.z - cell.Center.y);
		}
        /**
         * 取得點，兩點間的路經
         */
        public Point[] GetPathCellIndex(Point start, Point finish, UnitMoveType moveType)
        {
			m_path.StartPointMap = start;
			m_path.TargetPointMap = finish;
			m_path.MoveType = moveType;
			m_path.Calculate ();
			return m_path.Steps.ToArray ();
		}
        /**
         * 取得點，兩點間的路經（世界座標）
         */
		public Vector3[] GetPathPosition (Point start, Point finish, UnitMoveType moveType)
        {
			m_path.StartPointMap = start;
			m_path.TargetPointMap = finish;
			m_path.MoveType = moveType;
			// Fly and FlyButIgnoreUnits use the flying height, both for finalPosition and for
			// every step.
			finalPosition = GetPositionByCellIndex(finish, moveType == UnitMoveType.Fly || moveType == UnitMoveType.FlyButIgnoreUnits);
			m_path.Calculate ();
			Vector3[] ret = new Vector3[m_path.Steps.Count];
			for (int i = 0; i < m_path.Steps.Count; i++) {
				ret[i] = GetPositionByCellIndex(m_path.Steps[i], moveType == UnitMoveType.Fly || moveType == UnitMoveType.FlyButIgnoreUnits);
			}
			return ret;
		}
        /**
         * 取得鄰近的六邊形
         */
		public Vector3[] GetCellNeighbors (Point idx, int radius)
        {
			List<HexagonCell> list = m_map.GetCellArea(idx.X, idx.Y, radius, false);
			Vector3[] ret = new Vector3[list.Count];
			for (int i = 0; i < list.Count; i++) {
				// Always at ground height, whatever unit asks.
				ret[i] = GetPositionByCellIndex (new Point(list[i].I, list[i].J), false);
			}
			return ret;
		}
        /**
         * 取得鄰近的六邊形
         */
		public Point[] GetCellNeighborsIndexes (Point idx, int radius)
        {
			List<HexagonCell> list = m_map.GetCellArea(idx.X, idx.Y, radius, false);
			Point[] ret = new Point[list.Count];
			for (int i = 0; i < list.Count; i++) {
				ret[i] = new Point(list[i].I, list[i].J);
			}
			return ret;
		}
        /**
         * 取得鄰近的六邊形
         */
		public Vector3[] GetCellNeighborsReachable (Point idx, int radius, UnitMoveType moveType)
        {
			List<HexagonCell> list = m_map.GetCellAreaReachable(idx.X, idx.Y, radius, moveType);
			Vector3[] ret = new Vector3[list.Count];
			for (int i = 0; i < list.Count; i++) {
				ret[i] = GetPositionByCellIndex (new Point(list[i].I, list[i].J), false);
			}
			return ret;
		}
        /**
         * 取得鄰近的六邊形
         */
		public Point[] GetCellNeighborsIndexesReachable (Point idx, int radius, UnitMoveType moveType)
        {
			List<HexagonCell> list = m_map.GetCellAreaReachable(idx.X, idx.Y, radius, moveType);
			Point[] ret = new Point[list.Count];
			for (int i = 0; i < list.Count; i++) {
				ret[i] = new Point(list[i].I, list[i].J);
			}
			return ret;
		}
        /**
         * 取得鄰近的六邊形
         */
		public Vector3[] GetCellNeighborsAttackable (Point idx, int radius, UnitShootType shootType)
        {
			// Artillery gets the plain radius area; other shoot types get the area from
			// GetFovCellArea.
			List<HexagonCell> list = shootType == UnitShootType.Artillery ? /* 炮兵邏輯 */ m_map.GetCellArea(idx.X, idx.Y, radius, false) : /* 一般遠距攻擊 */ m_map.GetFovCellArea(idx.X, idx.Y, radius, false, shootType);
			Vector3[] ret = new Vector3[list.Count];
			for (int i = 0; i < list.Count; i++) {
				ret[i] = GetPositionByCellIndex (new Point(list[i].I, list[i].J), false);
			}
			return ret;
		}
        /**
         * 取得鄰近的六邊形
         */
		public Point[] GetCellNeighborsIndexesAttackable (Point idx, int radius, UnitShootType shootType)
        {
			List<HexagonCell> list = shootType == UnitShootType.Artillery ? /* 炮兵邏輯 */ m_map.GetCellArea(idx.X, idx.Y, radius, false) : /* 一般遠距攻擊 */ m_map.GetFovCellArea(idx.X, idx.Y, radius, false, shootType);
			Point[] ret = new Point[list.Count];
			for (int i = 0; i < list.Count; i++) {
				ret[i] = new Point(list[i].I, list[i].J);
			}
			return ret;
		}
        /**
         * 是否有可視路線
         */
		public bool CheckLOS (Point p1, Point p2, UnitShootType shootType)
        {
			return m_map.CellsHaveLOS (p1.X, p1.Y, p2.X, p2.Y, shootType);
		}
        /**
         * 取得附近可到達的六邊形
         */
		public Point GetCellNeighbourReachable (Point idx, UnitMoveType moveType)
        {
			// Ground and Fly are swapped for their ButIgnoreUnits variants; other move types pass
			// unchanged.
			switch (moveType)
			{
			case UnitMoveType.Ground:
				moveType = UnitMoveType.GroundButIgnoreUnits;
				break;
			case UnitMoveType.Fly:
				moveType = UnitMoveType.FlyButIgnoreUnits;
				break;
			}
			// Searches radius 3 and takes the first cell listed; an empty result gives
			// Point.Unspecified.
			List<HexagonCell> list = m_map.GetCellAreaReachable(idx.X, idx.Y, 3, moveType);
			return list.Count > 0 ? new Point(list[0].I, list[0].J) : Point.Unspecified;
		}
        /**
         * 地圖大小
         */
		public Point MapSize()
        {
			// iCount is returned as X and jCount as Y.
			return new Point(m_map.iCount, m_map.jCount);
		}
	}
}
