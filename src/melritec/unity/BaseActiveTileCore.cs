using UnityEngine;

namespace melritec.unity
{
	// Base active tile class that shows menu or something else when tile is reached by unit
	public class BaseActiveTileCore : MonoBehaviour
	{
		// Our coords on the map grid
		public Point MapPosition;
		
		public virtual void Start()
		{
			InitPosition();
		}
		
		public virtual void InitPosition()
		{
			// Grid cell is read from the transform once, so moving the tile afterwards needs
			// another InitPosition call.
			MapPosition = BaseMapManager.BaseInstance.GetCellIndexByPosition(transform.position);
		}

		public bool isObjectInCell
		{
			// True when the map reports an obstacle in this tile's cell.
			get { return BaseMapManager.BaseInstance.CheckObstacle(MapPosition); }
		}

			// Tile action (should be overriden)
		public virtual void DoAction(BaseUnit unit)
		{
			Debug.LogWarning("BaseActiveTileCore::DoAction!!!!");
		}
	}
}
