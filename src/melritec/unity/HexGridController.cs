using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
	/**
	 * 地面上的選取格: a row of cells per HexType, each cell marked by an object whose child 0 renders it
	 */
	public class HexGridController : MonoBehaviour
	{
		/// <summary>
		/// Both arrays are indexed by HexType. m_markers[t][i] marks m_grids[t][i], and a row stays
		/// null until shown.
		/// </summary>
		Point[][] m_grids = new Point[(int)HexType.Max][];
		GameObject[][] m_markers = new GameObject[(int)HexType.Max][];
		Material m_material;

		public void ClearSelectionHexGrid()
		{
			for (int type = 0; type < m_grids.Length; type++)
			{
				SetRow(type, null);
			}
		}

		// Point.Unspecified entries are InputManager's fillers for cells shown as MoveShoot: skipped
		public void ShowSelectionHexGrid(HexType type, Point[] points)
		{
			List<Point> row = new List<Point>();
			foreach (Point p in points)
			{
				if (p != Point.Unspecified)
				{
					row.Add(p);
				}
			}
			SetRow((int)type, row.ToArray());
		}

		public bool checkIfPointInsideSelection(HexType type, Point p)
		{
			Point[] row = m_grids[(int)type];
			// IndexOf compares with Point.Equals, so cells match by X and Y.
			return row != null && System.Array.IndexOf(row, p) >= 0;
		}

		// Indexed by HexType; rows not shown are null
		public Point[][] GetSelectionGrids()
		{
			return m_grids;
		}

		// Marker of entry y in row x of GetSelectionGrids()
		public GameObject GetSelectionGridObject(int x, int y)
		{
			return m_markers[x][y];
		}

		void SetRow(int type, Point[] points)
		{
			// The old markers are destroyed before the row is replaced. Passing null only clears
			// the row.
			if (m_markers[type] != null)
			{
				foreach (GameObject marker in m_markers[type])
				{
					Destroy(marker);
				}
			}
			m_grids[type] = points;
			m_markers[type] = points == null ? null : new GameObject[points.Length];
			for (int i = 0; points != null && i < points.Length; i++)
			{
				GameObject marker = new GameObject("Hex" + (HexType)type);
				marker.transform.parent = transform;
				// BaseMapManager.BaseInstance must exist before any non-empty row is shown.
				marker.transform.position = BaseMapManager.BaseInstance.GetPositionByCellIndex(points[i]);
				GameObject hexagon = new GameObject("hexagon");
				hexagon.transform.parent = marker.transform;
				hexagon.transform.localPosition = Vector3.zero;
				// One plain material for every marker (Tutorial fades a copy of its own)
				if (m_material == null) m_material = new Material(Shader.Find("Diffuse"));
				hexagon.AddComponent<MeshRenderer>().sharedMaterial = m_material;
				m_markers[type][i] = marker;
			}
		}
	}
}
