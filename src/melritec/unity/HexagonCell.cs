using UnityEngine;

namespace melritec.unity
{
	/**
	 * 六邊形: 索引與中心 (map coordinates, y = -world z)
	 */
	public class HexagonCell
	{
		public readonly int I;
		public readonly int J;
		public readonly Vector2 Center;

		public HexagonCell(int i, int j, Vector2 center)
		{
			I = i;
			J = j;
			Center = center;
		}
	}
}
