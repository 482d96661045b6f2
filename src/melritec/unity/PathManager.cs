using System.Collections.Generic;

namespace melritec.unity
{
	/**
	 * 路線計算: shortest walk over the hex grid for a move type
	 */
	public class PathManager
	{
		public Point StartPointMap;
		public Point TargetPointMap;
		public UnitMoveType MoveType;
		// Target first, start last; empty when the target can't be reached
		public List<Point> Steps = new List<Point>();

		HexagonMap m_map;

		public PathManager(HexagonMap map)
		{
			m_map = map;
		}

		/**
		 * Breadth-first from the start through cells CanPassCell allows (the target too)
		 */
		public void Calculate()
		{
			Steps.Clear();
			Point s = StartPointMap, t = TargetPointMap;
			// An off-map start or target leaves Steps empty.
			if (!OnMap(s) || !OnMap(t))
			{
				return;
			}
			Point[,] from = new Point[m_map.iCount, m_map.jCount];
			bool[,] seen = new bool[m_map.iCount, m_map.jCount];
			Queue<Point> queue = new Queue<Point>();
			queue.Enqueue(s);
			seen[s.X, s.Y] = true;
			// The search stops once the target is seen. A target CanPassCell refuses is never
			// seen, so Steps stays empty.
			while (queue.Count > 0 && !seen[t.X, t.Y])
			{
				Point p = queue.Dequeue();
				foreach (HexagonCell c in m_map.GetCellArea(p.X, p.Y, 1, false))
				{
					// The start cell itself is not checked against CanPassCell.
					if (seen[c.I, c.J] || !HexagonMap.CanPassCell(MoveType, m_map.CellsType[c.I, c.J]))
					{
						continue;
					}
					seen[c.I, c.J] = true;
					// from holds the cell each one was reached from, so the walk back from the
					// target ends at the start.
					from[c.I, c.J] = p;
					queue.Enqueue(new Point(c.I, c.J));
				}
			}
			if (!seen[t.X, t.Y])
			{
				return;
			}
			for (Point p = t; p != s; p = from[p.X, p.Y])
			{
				Steps.Add(p);
			}
			Steps.Add(s);
		}

		bool OnMap(Point p)
		{
			return p.X >= 0 && p.Y >= 0 && p.X < m_map.iCount && p.Y < m_map.jCount;
		}
	}
}
