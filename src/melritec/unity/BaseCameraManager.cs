using UnityEngine;

namespace melritec.unity
{
	// Camera maanger
	// Handles camera moving and zooming
	public class BaseCameraManager : MonoBehaviour {
		protected Vector3 translation;
		
		// Touch camera movement speed
		protected float cameraTouchMoveSpeed = 30.0f;
		// Target camera movement speed
		protected float cameraTargetMoveSpeed = 15.0f;
		// Camera move speed after mouse drag
		protected float inertTime;
		// Screen to game scale coeff
		protected float screenToCameraCoeff = 0.05f;
		// Max camera zoom
		protected float cameraMaxZoom = 2.0f;
		// Min camera zoom
		protected float cameraMinZoom = 0.5f;
		
		[System.NonSerialized] 
		// Speed of camera moving to the grid cell
		public float cameraFocusSpeed = 0.25f;
		
		// Current zoom
		float curCameraZoom;
		// Max zoom speed
		float cameraMaxZoomSpeed = 0.5f;
		// Min zoom speed
		float cameraMinZoomSpeed = 0.1f;
		// Current movement speed
		float cameraMoveSpeed;
		
		// Points to calculate move by roll
		Vector3 startCameraPoint = Vector3.zero;
		Vector3 destinationCameraPoint = Vector3.zero;
		Vector3 start2DPoint = Vector3.zero;
		Vector3 destination2DPoint = Vector3.zero;
		
		// Movement target data (map game object)
		GameObject targetObject;
		
		// Movement to the target data (map game object)
		// Acceleration distance
		float accelDist;
		// Movement mode (1 - accelerate; 2 - move; 3 - decelerate)
		int targetMoveMode;
		// Time spend from start of movement
		float spendDist;
		
		// Movement acceleration
		protected float cameraAccel = 0.5f;
		// Max movement acceleration
		protected float maxSpeed = 0.5f;
		// Min movement acceleration
		protected float minSpeed = 0.01f;
		// Percentage of traveling, that needs camera to accelerate or decelerate
		protected float accelZone = 0.15f;
		
		[System.NonSerialized]
		// Controls mouse position if camera is zooming (usef for P2P zoom)
		public Vector3 MousePos = Vector3.zero;
		
		// Current zoom speed
		float cameraCurZoomSpeed;
		// Time spent after zoom start
		float zoomSpendTime;
		
		// Are we in the background. 
		// Should we render map outside the cell bind box
		public static bool isMoving = false;
		public static bool backgroundMove = true;
		
		// If Camera is on Inertion
		bool inert;

		// Drag speed (lower value - lower movement speed)
		protected float DragSpeed = 0.4f;

		// Min Z
		public float zMin = 0;
		// Max Z
		public float zMax = 50;

		// Max X
		public float xMax = 50;
		// Min X
		public float xMin = 0;
		
		// Get current zoom speed
		public float GetCameraZoomSpeed() {
			return cameraCurZoomSpeed;
		}

		// Set current zoom speed
		public void SetCameraZoomSpeed(float value) {
			cameraCurZoomSpeed = value;
		}

		/// <summary>
		/// 10 is above cameraMaxZoom, so the first zoom step snaps to 2.0 and stops the zoom.
		/// </summary>
		protected virtual void Start() {
			// Set default camera zoom
			curCameraZoom = 10.0f;
		}

		void Update() {

			// While isMoving is set, drag, inertia, target travel and zoom are all skipped.
			if (isMoving) 
			{
				return;
			}

			Inertion(inert);

			Vector3 translate = Vector3.zero;

			// If there is a point to move.
			if (destinationCameraPoint != Vector3.zero) {
				// Ok, let's move
				// Calculate move step
				float moveDist = Vector3.Distance(destinationCameraPoint, transform.position);
				Vector3 normDir = Vector3.Normalize(destinationCameraPoint - transform.position);
				if (targetObject != null) {
				// The camera accelerates until maxSpeed or accelDist is covered. It cruises until
				// the remaining distance minus this step falls under accelDist. Then it slows,
				// never below minSpeed.
				switch (targetMoveMode) { // 1 - accelerate; 2 - move; 3 - decelerate;
					case 1:
						cameraMoveSpeed += cameraAccel*Time.deltaTime;
						if (cameraMoveSpeed > maxSpeed) { cameraMoveSpeed = maxSpeed; targetMoveMode = 2; }
						translate = normDir*cameraMoveSpeed*Time.deltaTime;
						spendDist += translate.magnitude;
					if (spendDist > accelDist) { targetMoveMode = 2; }
						break;
				
					case 2:
						translate = normDir*cameraMoveSpeed*Time.deltaTime;
					if ((moveDist - translate.magnitude) < accelDist) { targetMoveMode = 3; }
						break;

					case 3:
						cameraMoveSpeed -= cameraAccel*Time.deltaTime;
						if (cameraMoveSpeed < minSpeed) { cameraMoveSpeed = minSpeed; }
						translate = normDir*cameraMoveSpeed*Time.deltaTime;
						break;
					}
				} else {
					cameraMoveSpeed = 8.0f;
					translate = normDir*cameraMoveSpeed*Time.deltaTime;
				}
				
				// a target set by SetTarget is travelled to; a drag follows the mouse
				if (targetObject != null)
					transform.position += translate;
				else
					Move(true);
				// Any left-button release ends travel, even toward a target, and starts inertia at
				// 2.0.
				if (Input.GetMouseButtonUp(0)) {
					StopMoving();
					inertTime = 2.0f;
					inert = true;
				}
			}

			// Process zooming.
			if (cameraCurZoomSpeed != 0) {
				zoomSpendTime += Time.deltaTime;
				// The decay grows with the total time since AddCameraZoomSpeed, and zoom stops
				// once the speed falls under cameraMinZoomSpeed (0.1).
				float newAbsSpeed = Mathf.Abs(cameraCurZoomSpeed) - (zoomSpendTime*2.0f);

				// Without MousePos the rest of Update is skipped and the zoom speed stays
				// unchanged, though zoomSpendTime keeps growing.
				if(MousePos == Vector3.zero)
					return;
				
				// clickPos is taken before curCameraZoom changes this frame.
				Vector3 clickPos = Camera.mainCamera.ScreenToWorldPoint(MousePos);
				translate = transform.position;
				translate.y = translate.y / curCameraZoom;
				curCameraZoom += cameraCurZoomSpeed * Time.deltaTime;
				
				if (newAbsSpeed > cameraMinZoomSpeed) { cameraCurZoomSpeed = newAbsSpeed*Mathf.Sign(cameraCurZoomSpeed); }
				else { cameraCurZoomSpeed = 0.0f; }
				
				if (curCameraZoom < cameraMinZoom) {
					curCameraZoom = cameraMinZoom;
					cameraCurZoomSpeed = 0.0f;
				} else if (curCameraZoom > cameraMaxZoom) {
					curCameraZoom = cameraMaxZoom;
					cameraCurZoomSpeed = 0.0f;
				}
				translate.y *= curCameraZoom;
				OnCameraMove(clickPos, newAbsSpeed);
			}
		}
		
		// Do any on camera move
		public virtual void OnCameraMove(Vector3 clickPos, float newAbsSpeed) {

		}
		
		// Move using delta of mouse pos
		public virtual void Move(bool move) {
			if ( move ) {
				// Pan speed scales with height; at y=30 it is 0.4, so a higher camera pans faster.
				DragSpeed = transform.position.y / 75f;
				inertTime = 0;
				Inertion ( false );
				translation = Vector3.zero;
				translation -= new Vector3( Input.GetAxis( "Mouse X" ) * DragSpeed, 0f, Input.GetAxis( "Mouse Y" ) * DragSpeed );

				Vector3 newTranslatePos = transform.position + translation;
				// An axis that would leave the bounds is zeroed for this frame and the other axis
				// still moves. The camera is not clamped to the edge, so it can stop short of it.
				if ( newTranslatePos.x > xMax || newTranslatePos.x < xMin ) {
					translation.x = 0;
				}
				if ( newTranslatePos.z > zMax || newTranslatePos.z < zMin ) {
					translation.z = 0;
				}

				camera.transform.position += translation;
				translation -= new Vector3( Input.GetAxis( "Mouse X" ) * DragSpeed * 0.00001f, 0f, Input.GetAxis( "Mouse Y" ) * DragSpeed * 0.00001f );
            }
		}
		
		// Calculate physik interal
		public void Inertion(bool inertion) {
			if (inertion) {
				// The factor compounds every frame, and inertTime drops 0.05 per call rather than
				// per second. From 2.0 the first factor is 1.0, and it reaches 0 after 40 calls.
				translation = new Vector3(translation.x * inertTime * 0.5f, 0f, translation.z * inertTime * 0.5f);
				
				Vector3 newTranslatePos = transform.position + translation;
				if ( newTranslatePos.x > xMax || newTranslatePos.x < xMin ) {
					translation.x = 0;
				}
				if ( newTranslatePos.z > zMax || newTranslatePos.z < zMin ) {
					translation.z = 0;
				}
				
				camera.transform.position += translation;
				inertTime -= 0.05f;
				if ( inertTime < 0 ) { inertTime = 0; inertion = false; }
            }
        }
		
		// Initializa movment around map
		public void SetTarget(GameObject pTarget) {
			targetObject = pTarget;
			startCameraPoint = transform.position;
			destinationCameraPoint.x = pTarget.transform.position.x;
			// The camera keeps its height; only x and z follow the target.
			destinationCameraPoint.y = startCameraPoint.y;
			destinationCameraPoint.z = pTarget.transform.position.z;
			float moveDist = Vector3.Distance(destinationCameraPoint, transform.position);
			// Acceleration and braking each take 15% of the trip. For example, 20 units gives 3
			// units for each.
			accelDist = moveDist * accelZone;
			targetMoveMode = 1;
			cameraMoveSpeed = 0;
			spendDist = 0;
		}

		// Show target on the map
		public void ShowTarget(GameObject pTarget) {
			Vector3 targetScreenPos = Camera.mainCamera.WorldToViewportPoint(pTarget.transform.position);
			
			// Nothing moves while the target is inside the central 98% of the viewport.
			if ((targetScreenPos.x > 0.01f) && (targetScreenPos.x < 0.99f) 
				&& (targetScreenPos.y > 0.01f) && (targetScreenPos.y < 0.99f)) {
				return;
			}
			
			SetTarget(pTarget);
		}

		// Prepare to screen point moving
		public void PrepareToScreenPointMove(Vector3 pPoint) {
			targetObject = null;
			start2DPoint.x = pPoint.x;
			// Screen y maps to world z.
			start2DPoint.z = pPoint.y;
			startCameraPoint = transform.position;
			cameraMoveSpeed = cameraTouchMoveSpeed;
		}
		
		// Make a camera flip on the screen distance
		public void GoToScreenPoint(Vector3 pPoint) {
			if (isMoving) {
				return;
			}

			destination2DPoint.x = pPoint.x;
			destination2DPoint.z = pPoint.y;
			// The camera moves opposite to the drag, scaled by 0.05. For example, a drag of 100 px
			// right gives -5 on x.
			destinationCameraPoint = startCameraPoint - (destination2DPoint-start2DPoint) * screenToCameraCoeff;
		}
		
		// Stop camera movement
		public void StopMoving() {
			destinationCameraPoint = Vector3.zero;
		}

		public void StopZooming()
		{
			cameraCurZoomSpeed = 0;
		}
		
		// Add camera zoom speed
		public void AddCameraZoomSpeed(float pZoomSpeed) {
			if (Mathf.Abs(pZoomSpeed) > cameraMaxZoomSpeed) {
				// Above the limit, the speed becomes 3.5 (0.5 × 7) with the input's sign instead
				// of being clamped to 0.5. For example, -0.8 gives -3.5.
				cameraCurZoomSpeed = cameraMaxZoomSpeed*Mathf.Sign(pZoomSpeed)*(7.0f);
			} else { cameraCurZoomSpeed = pZoomSpeed; }
		
			// Restarts the decay in Update.
			zoomSpendTime = 0.0f;
		}
	}
}
