using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity
{
	/**
	 * 六邊形地圖: flat-topped hexagons in columns i and rows j, odd columns half a cell lower
	 * (map y grows downwards, i.e. towards world -z). Cell (0,0) is centred on the map origin.
	 * Cube coordinates of cell (i,j): x = i, z = j - (i - (i & 1)) / 2, y = -x - z.
	 */
	public class HexagonMap
	{
		public readonly int iCount;
		public readonly int jCount;
		public ObstacleType[,] CellsType;
		public HexagonCell[,] Cells;

		static readonly float s_sqrt3 = (float)Math.Sqrt(3);
		/// <summary>
		/// Columns are 1.5 * m_size apart and rows sqrt(3) * m_size apart.
		/// </summary>
		float m_size;//中心到角

		// Only flat-topped maps are used (HexMapDistance is static, so the layout is fixed)
		public HexagonMap(int iCount, int jCount, HexagonOrientation orientation, float cellSize)
		{
			this.iCount = iCount;
			this.jCount = jCount;
			m_size = cellSize;
			CellsType = new ObstacleType[iCount, jCount];
			Cells = new HexagonCell[iCount, jCount];
			for (int i = 0; i < iCount; i++)
			{
				for (int j = 0; j < jCount; j++)
				{
					// For example, with size 1, cell (1,2) is centred at (1.5, 1.732 * 2.5 =
					// 4.33).
					Cells[i, j] = new HexagonCell(i, j, new Vector2(1.5f * cellSize * i, s_sqrt3 * cellSize * (j + 0.5f * (i & 1))));
				}
			}
		}

		/**
		 * 能否進入: hills stop everyone, holes stop ground units, units stop all but the *ButIgnoreUnits moves
		 */
		public static bool CanPassCell(UnitMoveType moveType, ObstacleType type)
		{
			switch (type)
			{
			case ObstacleType.None:
				// A unit whose move type is None cannot enter even an empty cell.
				return moveType != UnitMoveType.None;
			case ObstacleType.Hole:
				return moveType == UnitMoveType.Fly || moveType == UnitMoveType.FlyButIgnoreUnits;
			case ObstacleType.UnitGround:
			case ObstacleType.UnitFly:
				return moveType == UnitMoveType.GroundButIgnoreUnits || moveType == UnitMoveType.FlyButIgnoreUnits;
			}
			// Hill and any value not listed block every move type.
			return false;
		}

		/**
		 * 兩格間步數
		 */
		public static int HexMapDistance(int i1, int j1, int i2, int j2)
		{
			int dx = i2 - i1;
			int dz = CubeZ(i2, j2) - CubeZ(i1, j1);
			// For example, (0,0) to (2,0) gives dx 2 and dz -1, so (2 + 1 + 1) / 2 = 2 steps.
			return (Math.Abs(dx) + Math.Abs(dz) + Math.Abs(dx + dz)) / 2;
		}

		static int CubeZ(int i, int j)
		{
			// i - (i & 1) is even, so the division is exact, negative i included.
			return j - (i - (i & 1)) / 2;
		}

		/**
		 * 位置所在的格 (map coordinates), null off the map
		 */
		public HexagonCell FindCellByPosition(float x, float y)
		{
			// This inverts the centre formula. With size 1, (1.5, 4.33) gives cube x 1 and z 2.5 -
			// 0.5 = 2, which is cell (1,2).
			float cx = x / (1.5f * m_size);
			return CellAtCube(cx, y / (s_sqrt3 * m_size) - cx / 2);
		}

		// Cell containing the fractional cube point (x, z), null off the map
		HexagonCell CellAtCube(float x, float z)
		{
			float y = -x - z;
			// Rounding each axis alone can break x + y + z = 0. The axis that rounded furthest is
			// rebuilt from the other two.
			int rx = (int)Math.Round(x), ry = (int)Math.Round(y), rz = (int)Math.Round(z);
			float dx = Math.Abs(rx - x), dy = Math.Abs(ry - y), dz = Math.Abs(rz - z);
			if (dx > dy && dx > dz)
			{
				rx = -ry - rz;
			}
			else if (dz >= dy)
			{
				rz = -rx - ry;
			}
			int i = rx, j = rz + (rx - (rx & 1)) / 2;
			return i >= 0 && j >= 0 && i < iCount && j < jCount ? Cells[i, j] : null;
		}

		/**
		 * 半徑內的格 (on the map; the centre only if includeCenter)
		 */
		public List<HexagonCell> GetCellArea(int i, int j, int radius, bool includeCenter)
		{
			List<HexagonCell> list = new List<HexagonCell>();
			// One step changes i or j by at most one, so this box holds every cell within radius.
			for (int a = Math.Max(0, i - radius); a <= Math.Min(iCount - 1, i + radius); a++)
			{
				for (int b = Math.Max(0, j - radius); b <= Math.Min(jCount - 1, j + radius); b++)
				{
					int d = HexMapDistance(i, j, a, b);
					if (d <= radius && (d > 0 || includeCenter))
					{
						list.Add(Cells[a, b]);
					}
				}
			}
			return list;
		}

		/**
		 * 半徑步數內可到達、可停留的空格, nearest first.
		 * Walks through cells CanPassCell allows; only empty cells are places to stop.
		 */
		public List<HexagonCell> GetCellAreaReachable(int i, int j, int radius, UnitMoveType moveType)
		{
			List<HexagonCell> list = new List<HexagonCell>();
			bool[,] seen = new bool[iCount, jCount];
			// The start is marked seen, so it is never listed. A radius of 0 returns an empty
			// list.
			seen[i, j] = true;
			List<HexagonCell> front = new List<HexagonCell> { Cells[i, j] };
			// Each pass adds one ring of steps, so the list comes out nearest first.
			for (int step = 0; step < radius && front.Count > 0; step++)
			{
				List<HexagonCell> next = new List<HexagonCell>();
				foreach (HexagonCell c in front)
				{
					foreach (HexagonCell n in GetCellArea(c.I, c.J, 1, false))
					{
						if (seen[n.I, n.J] || !CanPassCell(moveType, CellsType[n.I, n.J]))
						{
							continue;
						}
						seen[n.I, n.J] = true;
						next.Add(n);
						// Occupied cells, and holes for fliers, can be crossed but are not places
						// to stop.
						if (CellsType[n.I, n.J] == ObstacleType.None)
						{
							list.Add(n);
						}
					}
				}
				front = next;
			}
			return list;
		}

		/**
		 * 半徑內看得見的格
		 */
		public List<HexagonCell> GetFovCellArea(int i, int j, int radius, bool includeCenter, UnitShootType shootType)
		{
			List<HexagonCell> list = GetCellArea(i, j, radius, includeCenter);
			list.RemoveAll(c => !CellsHaveLOS(i, j, c.I, c.J, shootType));
			return list;
		}

		/**
		 * 可視: artillery fires over everything and air units fire from above; any other shot is stopped
		 * by a hill on a cell between the two (units and holes don't block). A line running along
		 * cell edges is open if either side of it is, so the answer is the same both ways.
		 */
		public bool CellsHaveLOS(int i1, int j1, int i2, int j2, UnitShootType shootType)
		{
			if (shootType == UnitShootType.Artillery || shootType == UnitShootType.Fly)
			{
				return true;
			}
			// A line exactly on an edge can round either way. Testing both nudges makes the result
			// match from either end.
			return LineIsOpen(i1, j1, i2, j2, 1e-3f) || LineIsOpen(i1, j1, i2, j2, -1e-3f);
		}

		// No hill on the cells the (nudged) centre-to-centre line crosses between the ends
		bool LineIsOpen(int i1, int j1, int i2, int j2, float nudge)
		{
			int n = HexMapDistance(i1, j1, i2, j2);
			// The nudges add up to zero (e - 3e + 2e), so the point stays on x + y + z = 0.
			float x1 = i1 + nudge, z1 = CubeZ(i1, j1) - 3 * nudge;
			float x2 = i2 + nudge, z2 = CubeZ(i2, j2) - 3 * nudge;
			// Only cells strictly between the ends are tested. A hill under the shooter or the
			// target does not block, and neighbours always see each other.
			for (int k = 1; k < n; k++)
			{
				float t = (float)k / n;
				HexagonCell c = CellAtCube(x1 + (x2 - x1) * t, z1 + (z2 - z1) * t);
				if (c != null && CellsType[c.I, c.J] == ObstacleType.Hill)
				{
					return false;
				}
			}
			return true;
		}
	}
}
