using UnityEngine;
using melritec.unity.iTweens;

namespace melritec.unity.cosmo
{
	// Active tile of a mission (button, teleport, flag): the mission fires it when a unit reaches its cell
	public class BaseActiveTile : BaseActiveTileCore
	{
		// Take our cell and register with the mission
		public override void InitPosition()
		{
			base.InitPosition();
			Mission.Instance.AddActiveTile(this);
		}

		// Pan the main camera to look at worldPos (as BaseUnit.MoveCameraToUnit);
		// the caller sets BaseCameraManager.isMoving back when it is done
		public void MoveCamera(Vector3 worldPos)
		{
			// Set before the tween starts. This method never clears it; the coroutines that call
			// it do.
			BaseCameraManager.isMoving = true;
			Camera cam = Camera.mainCamera;
			Vector3 wantedPosition = worldPos;
			wantedPosition.y = cam.transform.position.y;
			// Keep the camera's height and back it off along z by height / 1.7 so the tilted view
			// frames the point. At height 17 the camera stops 10 units short of it in z.
			wantedPosition.z -= cam.transform.position.y / 1.7f;
			iTween.MoveTo(
				cam.gameObject,
				iTween.Hash(
					"position", wantedPosition,
					"time", cam.GetComponent<CameraManager>().cameraFocusSpeed,
					"easetype", iTween.EaseType.linear));
		}
	}
}
