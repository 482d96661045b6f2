using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
	// Input manager for handle touch and PC input
	public partial class BaseInputManager : MonoBehaviour
	{	
		public static BaseInputManager BaseInstance;

		public GameObject groundPlane;
		
		// Camera manager reference
		protected CameraManager cameraManager;
		protected HexGridController groundController;
		
		// Radius around map
		public float touchZoneLimit = 50.0f;

		// Left mouse button states
		protected CurrentInputState curState;
		// Camera move timer
		protected float cameraMoveTime;
		// Camera push timeout
		public float cameraPushTimeout = 0.5f;
		// Start position for 1 button touch
		protected Vector3 touchStartPos = Vector3.zero;
		// Field to save previous mouse position
		protected Vector3 prevMousePos = Vector3.zero;
		// Prev touch distance delta
		private float prevTouchDist = 0f;

		// Selected unit
		protected BaseObject selectedUnit;

		// Less time between taps (touch only)
		public float zoomTouchStop = 0.1f;
		
		// Time over zoom processing
		private float zoomTouchStopDistLimit = 5.0f;

		// Hold position time for enemy action
		public float timeToSelectEnemy = 1.0f;

		// Time when mouse pressed
		protected float clickTime;
		// Cursor position in map units
		protected Point lastMouseClickPoint;

		// Settings of bottom GUI scale
		protected float GUIscaleCoeff;

		protected List<NGUI.Use.UITexture> m_PossibleDmgTextures;

		// Enable moving input
		protected bool enableMovingInput = true;
		public virtual bool EnableMovingInput {
			get { return enableMovingInput; }
			set { enableMovingInput = value; }
		}

		// Awake
		protected virtual void Awake()
		{
			// Save me as singleton instance
			BaseInstance = this;

			// Get camera manager
			cameraManager = Camera.mainCamera.GetComponent<CameraManager>();
			if (cameraManager == null) {
				Log.error("InputManager.Awake cameraManager == null");
			}
			
			// The scene must hold an object named "Ground" with a HexGridController.
			groundPlane = GameObject.Find("Ground");
			if (groundPlane == null) {
				Log.error("InputManager.Awake groundPlane == null");
			}
			groundController = groundPlane.GetComponent<HexGridController>();
		}

		// Normal update
		protected virtual void Update()
		{
			// No input is handled while units are blocked or the camera is moving.
			if (!BaseUnit.block && !BaseCameraManager.isMoving) { updateControls(); }
		}

		// Make a hit test for passed point. Return object or null
		BaseObject objectHitTest(Vector3 point) {
			Ray r = Camera.main.ScreenPointToRay(point);
			Log.message("InputManager.objectHitTest point={0} dir={1}", point, r.direction);
			
			RaycastHit hitResult;
			if (Physics.Raycast(r, out hitResult)) {
				Log.message("InputManager.objectHitTest hitResult.point={0} name={1}", hitResult.point, hitResult.collider.gameObject.name);
				// Null when the hit collider has no BaseObject.
				return hitResult.collider.gameObject.GetComponent<BaseObject>();
			} else {
				return null;
			}
		}

		public void UnSelectUnit( BaseObject unitObj )
		{
			// Only clears the selection if this unit is the one selected.
			if ( selectedUnit == unitObj ) {
				SelectUnit( null, false );
			}
		}

		// Get object by mouse click
		BaseObject getMouseClickObject( Vector3 mousePos )
		{
			Ray r = Camera.mainCamera.ScreenPointToRay( mousePos );

            bool objRayIsHit = false;

            RaycastHit hitResult;
            if ( Physics.Raycast( r, out hitResult ) ) {
                GameObject go = hitResult.collider.gameObject;
                if ( go != null && go.GetComponent<BaseObject>() != null ) {
                    objRayIsHit = true;
                    if ( go.GetComponent<BaseUnit>() != null ) {
                        // Units map to the cell under their pivot, not where the ray touched their
                        // collider.
                        hitResult.point = go.transform.position;
                    }
                }
            }

            if ( !objRayIsHit ) {
                // Without an object hit, falls back to the ground plane within 1000 units.
                if ( !groundPlane.collider.Raycast( r, out hitResult, 1000f ) )
                    return null;
            }

			lastMouseClickPoint = BaseMapManager.BaseInstance.GetCellIndexByPosition( hitResult.point );
			// Clicks outside the grid give null, though lastMouseClickPoint keeps the Unspecified
			// value.
			if ( lastMouseClickPoint == Point.Unspecified ) {
				return null;
			}

			return BaseMapManager.BaseInstance.GetObjectByCellIndex( lastMouseClickPoint );
		}

		// Camera contol clicks
		void updateControls() {
			float newCameraZoomSpeed = 0.0f;

           if (Input.touchCount == 1) {
		 		// Going from a pinch back to one finger clears the pinch baseline and input state.
		 		if (prevTouchDist != 0) {
					prevTouchDist = 0;
					curState = CurrentInputState.WaitForInput;
				}

				// Codes passed on: 1 for press, 0 for release, 2 for drag or hold.
				if (Input.touches[0].phase == TouchPhase.Began) { updateInputClick(1, Input.touches[0].position); }
				else if (Input.touches[0].phase == TouchPhase.Ended) { updateInputClick(0, Input.touches[0].position); }
				else if ((Input.touches[0].phase == TouchPhase.Moved) || (curState == CurrentInputState.FirstClick)) {
					updateInputClick(2, Input.touches[0].position);
				}
			} else if (Input.touchCount == 2) {
				Vector2 cameraZoomVec = Input.touches[1].position - Input.touches[0].position;
				float touchDist = cameraZoomVec.magnitude;
				// An unchanged finger distance stops any zoom speed left over.
				if (touchDist == prevTouchDist) {
					if (cameraManager.GetCameraZoomSpeed() != 0.0f) {
					cameraManager.SetCameraZoomSpeed(0.0f);
				}
				} else if (prevTouchDist != 0) {
					float distDiff = touchDist - prevTouchDist;
					// Changes under 5 pixels count as jitter and stop zooming.
					if (Mathf.Abs(distDiff) < zoomTouchStopDistLimit) {
						newCameraZoomSpeed = 0.0f;
						cameraManager.StopZooming();
					} else {
						float wDiff = Mathf.Abs(Input.touches[0].position.x - Input.touches[1].position.x);
						float hDiff = Mathf.Abs(Input.touches[0].position.y - Input.touches[1].position.y);
						Vector2 minPos = Vector2.Min(Input.touches[0].position, Input.touches[1].position);
						// Zoom centre is the touch midpoint, e.g. (100,200) and (300,400) give
						// (200,300).
						cameraManager.MousePos = new Vector3(minPos.x + wDiff / 2, minPos.y + hDiff / 2, Camera.mainCamera.nearClipPlane);
						// Spreading fingers gives negative speed, e.g. +20 px in 0.02 s gives
						// -1000.
						newCameraZoomSpeed = -distDiff/Time.deltaTime;
					}
				}
				prevTouchDist = touchDist;
			}
			
			if (newCameraZoomSpeed != 0.0f) {
				// Zooming cancels camera panning.
				cameraManager.StopMoving();
				touchStartPos = new Vector3(0f, 10.0f, 10.0f);
				cameraManager.AddCameraZoomSpeed(newCameraZoomSpeed);
			}
		}

		// Get selected unit (used in manager)
		public BaseObject GetSelectedUnit() {
			return selectedUnit;
		}
	}
}
