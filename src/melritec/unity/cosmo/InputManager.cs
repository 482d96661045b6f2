/*
 * Turns pointer input on the battle map into selection, move and attack orders, and passes turns
 * between the player and the AI. updateInputClick is a state machine driven by a mode: 1 starts a
 * touch, 2 moves it and 0 ends it. A short tap becomes processMouseClick, a drag pans the camera,
 * and a long hold on an enemy selects it for inspection. SelectUnit paints move, shoot and
 * move-shoot hex overlays, and processMouseClick reads those overlays to choose between moving and
 * firing. OnEnd closes the user round, and ShowTurnInfo, WaitTurnInfoShown and ProcessTurnChange
 * run the AI and return control.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.NGUI.Use;
using System.Collections;
using melritec.unity.cosmo.achivements;

namespace melritec.unity.cosmo
{
    public class InputManager : BaseInputManager
    {

        static public InputManager Instance;
        // Prefabs
        public GameObject unitInfoScreenPrefab;

        // References
        public GameObject camera_;
        public GameObject endTurnPrefab;
        public GameObject pause;
        public GameObject info;
        public UIButtonClick bPause;
        public UIButtonClick bEnd;        
        public AudioSource sourceClick;
        public RespawnPoint captainResPoint;
		public static Unit unitCaptan;
        public static bool allowEndTurnUser;
        public static bool allowEndTurnAI;

        /// <summary>
        /// The setter also shows or hides the pause and end-turn buttons, and the tooltip panel
        /// when the mission has tooltips. bPause and bEnd must therefore be assigned before it is
        /// set.
        /// </summary>
        public override bool EnableMovingInput
        {
            get
            {
                return enableMovingInput;
            }

            set
            {

                enableMovingInput = value;
                bPause.gameObject.SetActive(enableMovingInput);
                bEnd.gameObject.SetActive(enableMovingInput);

                if (Mission.Instance.ToolTips != null && Mission.Instance.ToolTips.Length>0)
                {
                    ToolTipsController.Instance.gameObject.SetActive(enableMovingInput);
                }
            }
        }


        protected override void Awake()
        {
            base.Awake();
            
            Instance = this;
        }

        void Start()
        {
            // the HUD buttons may not have handed themselves over yet
            if (UIMenuButtons.Instance != null) { bEnd = UIMenuButtons.Instance.EndTurnButton; bPause = UIMenuButtons.Instance.PauseButton; camera_ = UIMenuButtons.Instance.GUICamera; }
            if (bPause != null)
            {
                bPause.AddCallback(new UIButtonClick.MouseUpClickHeadler(OnPause));

                bEnd.GetComponent<UIButtonClick>().AddCallback(new UIButtonClick.MouseUpClickHeadler(OnEnd));
            }
			
            allowEndTurnUser = false;
            allowEndTurnAI = false;

            UITexture bEndUITexture = bEnd.GetComponent<UITexture>();
            // The material is copied first, so swapping in the localized texture changes only this
            // button and not others sharing the material.
            bEndUITexture.material = new Material(bEndUITexture.material);
            bEndUITexture.mainTexture = LocalizationManager.GetTexture("End Turn");

            Vector3 pos = cameraManager.gameObject.transform.position;
			// Starts the camera over the captain's respawn point, 15 units back along z.
			pos.x = captainResPoint.transform.position.x;
			pos.z = captainResPoint.transform.position.z - 15f;
			cameraManager.gameObject.transform.position = pos;
           
            // Static flags outlive a scene, so they are reset on every start.
            BaseUnit.block = false;
            UIButtonClick.GUIClicked = false;
        }
		
        protected override void Update()
        {
            base.Update();

			if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape) == true)
            {
                // This works only while input is enabled. OnPause disables input, so a second Back
                // press cannot open another pause screen.
                if (EnableMovingInput == true)
                {
                    OnPause();
                }
            }
        }
        
        public override void SelectUnit(BaseObject unitObj, bool state = false)
        {
            // Overlays are cleared on both select and deselect, so only the current selection is
            // drawn.
            groundController.ClearSelectionHexGrid();

            if (state)
            {
                if ( unitObj == null ) {return;}
                if ( unitObj.IsDead ) {return;}
				
                
				// Enemy overlays are drawn only in the SelectEnemyUnit state reached by a long
				// hold. A plain click on an enemy still sets selectedUnit below but draws nothing.
				if (!unitObj.IsEnemy || curState == CurrentInputState.SelectEnemyUnit)
				{
					if (unitObj.objType == ObjectType.Unit)
					{
						Unit u = unitObj as Unit;
                        
						Point [] movePoints = MapManager.Instance.GetCellNeighborsIndexesReachable(u.MapPosition, u.CurMoveRadius, u.MoveType);
						Point [] shootPoints = MapManager.Instance.GetCellNeighborsIndexesAttackable(u.MapPosition, u.CurShootRadius, u.ShootType);
                        
                        //If Artillery - remove points at 1 radius
                        if (u.unitType == UnitClassType.Arta){
							List<Point> temp = new List<Point>(shootPoints);
							Point [] shootPoints1 = MapManager.Instance.GetCellNeighborsIndexesAttackable(u.MapPosition, 1, UnitShootType.Artillery);
							for (int i=0; i<shootPoints1.Length; i++){
								temp.Remove(shootPoints1[i]);
							}
							shootPoints = temp.ToArray();
                        }

						List<Point> moveShootList = new List<Point>();
						// Cells found in both lists, compared by world position, go into
						// moveShootList and are set to Point.Unspecified in both arrays, so they
						// are listed only as MoveShoot. The arrays keep their length.
						for (int i = 0; i < movePoints.Length; i++)
						{
							for (int j = 0; j < shootPoints.Length; j++)
							{
                             
								Vector3 mp = MapManager.Instance.GetPositionByCellIndex(movePoints[i],false);
								Vector3 sp = MapManager.Instance.GetPositionByCellIndex(shootPoints[j],false);
                              
                                
								if (mp == sp)
								{
                               
									moveShootList.Add(movePoints[i]);
									movePoints[i] = Point.Unspecified;
									shootPoints[j] = Point.Unspecified;
                               
								}
                           
							}
						}
						Point [] moveShootPoints = new Point[moveShootList.Count];
						for (int i = 0; i < moveShootPoints.Length; i++)
						{
							moveShootPoints[i] = moveShootList[i];
						}

						if (movePoints.Length > 0)
						{
							groundController.ShowSelectionHexGrid(HexType.Move, movePoints);
						}

						if (shootPoints.Length > 0)
						{
							groundController.ShowSelectionHexGrid(HexType.Shoot, shootPoints);
						}
						
						if (moveShootPoints.Length > 0)
						{
							groundController.ShowSelectionHexGrid(HexType.MoveShoot, moveShootPoints);
						}
						
						groundController.ShowSelectionHexGrid(HexType.Select, new Point[] { unitObj.MapPosition });
						
						UIController.Instance.SelectUnit(unitObj as Unit);

						if (u != null) {
							u.ShowPossibleDmg();
						}
					}
					else
					{
						UIController.Instance.UnSelectUnit();
					}
				}

				// This is set for any live object passed with state true, whether or not overlays
				// were drawn.
				selectedUnit = unitObj;
            }
            else
            {
                selectedUnit = null;

                Unit u = unitObj as Unit;
                if (u != null)
                {
                    u.ClearPossibleDmg();
                }

                UIController.Instance.UnSelectUnit();
            }
        }


        private BaseObject getMouseClickObject(Vector3 mousePos)
        {
            bool isUnit = false;

            // A collider carrying a BaseObject wins; otherwise the ray is tested against the
            // ground plane up to 1000 units.
            Ray ray_ = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hitInfo_;
            if (Physics.Raycast(ray_, out hitInfo_))
            {
                GameObject go = hitInfo_.collider.gameObject;

                if (go != null && go.GetComponent<BaseObject>() != null)
                {
                    isUnit = true;
                    if (go.GetComponent<Unit>() != null)
                    {
                        // For units the hit point snaps to the unit's pivot, so the cell comes
                        // from where the unit stands rather than where its model was struck.
                        hitInfo_.point = go.transform.position;   
                    }
                }
            }

            if (!isUnit && !groundPlane.collider.Raycast(ray_, out hitInfo_, 1000))
            {
                return null;
            }

            // обновляем текущий клик
            lastMouseClickPoint = MapManager.Instance.GetCellIndexByPosition(hitInfo_.point);

            // lastMouseClickPoint is updated on every resolved ray and is Point.Unspecified off
            // the grid. processMouseClick reads it afterwards.
            if (lastMouseClickPoint == Point.Unspecified)
            {
                return null;
            }

            // Returns whatever occupies that cell, which may differ from the collider that was
            // hit.
            return MapManager.Instance.GetObjectByCellIndex(lastMouseClickPoint);
        }

        protected override void processMouseClick(Vector3 mousePos)
        {
            // A click already consumed by a HUD button is ignored once, and the flag is cleared.
            if (UIButtonClick.GUIClicked == true)
            {
                UIButtonClick.GUIClicked = false;
                return;
            }

            BaseObject hit = getMouseClickObject(mousePos);

			// This relies on getMouseClickObject having just set lastMouseClickPoint. In a
			// blocking tutorial step only the destination cell passes, and nothing passes while
			// the tutorial is waiting.
			if (Tutorial.Instance != null && Tutorial.Instance.BlockingOtherPoint==true){
				if(Tutorial.Instance.IsWaitining==true || lastMouseClickPoint!=Tutorial.Instance.DestinationPoint){
					return;
				}
			}
				
				// On an empty cell, an own selected unit moves there if the cell carries a Move or
				// MoveShoot overlay; otherwise the selection is dropped.
				if (hit == null)
				{
					if (selectedUnit != null)
					{
						if (!selectedUnit.IsEnemy)
						{
							if (selectedUnit.objType == ObjectType.Unit)
							{
								if (groundController.checkIfPointInsideSelection(HexType.Move, lastMouseClickPoint) || 
								    groundController.checkIfPointInsideSelection(HexType.MoveShoot, lastMouseClickPoint))
								{
									((Unit)selectedUnit).Move(MapManager.Instance.GetPathPosition(
									selectedUnit.MapPosition, lastMouseClickPoint, ((Unit)selectedUnit).MoveType), new BaseUnit.EndOfTaskDelegate(EndOfTask));

									// Deselecting clears the overlays during the move, and
									// EndOfTask reselects the unit when the move finishes.
									SelectUnit(selectedUnit, false);
									return;
								}
							}
							
							SelectUnit(selectedUnit, false);
						}
						else
						{
							SelectUnit(selectedUnit, false);
						}
					}
				}
				else if (hit.objType == ObjectType.Unit || hit.objType == ObjectType.Building)
				{
					if (hit.objType == ObjectType.Unit && ((Unit)hit).LockUnit)
					{
						return;
					}
					
					if (selectedUnit == null)
					{
						SelectUnit(hit, true);
						hit.Select(true);
						
						if (!hit.IsEnemy)
						{
							sourceClick.volume = GameSettings.effectVolume;
							sourceClick.Play();
						}
					}
					else if (selectedUnit == hit)
					{
						// Clicking the selected unit again opens its info screen.
						if (hit.objType == ObjectType.Unit)
						{
							ShowInfoScreen(hit as Unit);
							sourceClick.volume = GameSettings.effectVolume;
							sourceClick.Play();
						}
					}
					else
					{
						if (selectedUnit.IsEnemy)
						{
							selectedUnit.Select(false);
							SelectUnit(hit, true);
							
							hit.Select(true);
						}
						else if (hit.IsEnemy)
						{
							// The attack goes ahead if the cell is in the Shoot overlay, the
							// attacker is not a building and the target is alive. It also goes
							// ahead if the cell is in the MoveShoot overlay, which skips those two
							// checks.
							if (
							    (selectedUnit.objType != ObjectType.Building && !hit.IsDead && groundController.checkIfPointInsideSelection(HexType.Shoot, lastMouseClickPoint)) || 
							    groundController.checkIfPointInsideSelection(HexType.MoveShoot, lastMouseClickPoint))
							{
								Unit u = selectedUnit as Unit;
								
								
								Unit target_ = hit as Unit;

								// With no ammo the attack is refused before input is locked.
								if (u.CurAmmo <= 0)
								{
									u.ShowPopUpText(LocalizationManager.GetText("OutAmmo"), Color.white);
									return;
								}

								// Input stays off until EndOfTask runs from the shot's callback.
								EnableMovingInput = false;

								// If the target has BackShootFirst and the attacker does not, and
								// the target has ammo and CanBackShoot the attacker, the target
								// fires first. For attacker A and target T this gives u = T, hit =
								// A and target_ = A, and T is flagged wasShootFirst.
								bool change=false;
								if(target_!=null && target_.BackShootFirst && !u.BackShootFirst && target_.CurAmmo>0 && target_.CanBackShoot(u)){
									Unit temp = u;
									u = target_;
									hit = temp;
									target_=temp;
									u.wasShootFirst = true;
									change = true;
								}
								
								u.Shoot(
								hit,
								new BaseUnit.EndOfTaskDelegate(
									
									(BaseUnit a, TaskType b) => {
										// Either way EndOfTask receives the original attacker:
										// target_ after a swap, u otherwise.
										EndOfTask(change?target_:u,  TaskType.Shoot);
									}

								)
								, false);
								// selectedUnit is still the original attacker; this only clears
								// the overlays while the shot plays.
								SelectUnit(selectedUnit, false);
							}
						}
						else
						{
							SelectUnit(hit, true);
							hit.Select(true);
							sourceClick.volume = GameSettings.effectVolume;
							sourceClick.Play();
						}
					}
				}
         
        }
		
		/// <summary>
		/// Runs only while input is enabled and for units other than gun turrets, laser turrets and
		/// transports. The screen is attached to the GUI camera at a fixed local offset, and input
		/// is switched off.
		/// </summary>
		public void ShowInfoScreen(Unit unit){
				if (EnableMovingInput)
				{	
				      if(unit.unitType!=UnitClassType.GunTuret &&  unit.unitType !=UnitClassType.LaserTuret && unit.unitType!=UnitClassType.Transport){
				GameObject infoObj = (GameObject)Instantiate(info, new Vector3(464.1086f, 1.748549f, 864.4911f), Quaternion.Euler(0, 0, 0));
				infoObj.transform.parent = camera_.transform;
				infoObj.transform.localPosition = new Vector3(5.311852f, -1.252353f, 10.07917f);
				EnableMovingInput = false;
				UnitsInfoScreen script = infoObj.GetComponent<UnitsInfoScreen>();
				script.SetUnit(unit);
				script.GetAvaliableBonuses(unit);
				}
                }
		}

        private void OnEnd()
        {
			// A tutorial that blocks input would leave EnableMovingInput off, so it is forced on
			// here to let the end-turn press go through.
			if(TutorialGUI.Instance!=null){
			  if(TutorialGUI.Instance.BlockInput==true){
				EnableMovingInput = true;
			  }
			}

        	if (EnableMovingInput)
            {
                EnableMovingInput = false;

                if (selectedUnit != null)
                {
                    SelectUnit(selectedUnit, false);
                }

                // Closes the user round and starts the AI round as a coroutine before deciding
                // whether to show the AI banner.
                SceneManager.Instance.EndOfRound(Faction.User);

                StartCoroutine(SceneManager.Instance.StartNextRound(Faction.AI));

                bool pass = false;
                // pass becomes true if any AI respawn point has NextSpawn 1 or starts on the
                // current round, for example RoundId 4 with startingFrom 4.
                for(int i=0; i<SceneManager.Instance.RespawnPoints.Count; i++) {
                   if(SceneManager.Instance.RespawnPoints[i].faction==Faction.AI) {
                      if(SceneManager.Instance.RespawnPoints[i].NextSpawn==1 || SceneManager.Instance.RoundId == SceneManager.Instance.RespawnPoints[i].startingFrom) {
						  pass = true;
						  break;
                     }
                  }
                }
				

				// If faction slot 1 has units or a spawn is due, the banner and the AI turn
				// follow. Otherwise control goes straight to ProcessTurnChange.
				if(SceneManager.Instance.factions[1].Units.Count>0 || pass) {
							
					StartCoroutine(ShowTurnInfo(Faction.AI));
					
				}else {
					ProcessTurnChange();
				}
            }
        }

        public IEnumerator ShowTurnInfo(Faction faction)
        {
            // Waits out any pending spawn time first; zeroing it means the wait happens only once.
            if (SceneManager.Instance.SpawnedUnitTime > 0)
            {
                float spTime_ = SceneManager.Instance.SpawnedUnitTime;
                SceneManager.Instance.SpawnedUnitTime = 0;
                yield return new WaitForSeconds(spTime_);
            }

			
            // On the user's turn the banner is shown only while CheckMissionStatus returns true.
            if (faction == Faction.User && !Mission.Instance.CheckMissionStatus())
            {
                yield break;
            }

            if (endTurnPrefab != null)
            {
                Vector3 position = camera_.transform.position;
                position.z += 5.0f;

				Effects.Instance.StopPlaying();
                GameObject obj = (GameObject)(Instantiate(endTurnPrefab, position, endTurnPrefab.transform.rotation));
                EndTurnerController script = obj.GetComponentInChildren<EndTurnerController>();
                script.SetText(faction);

                // For the AI, the AI moves after the banner's dTime. For the user, the round
                // starts when EndTurnerController raises its static OnDestroy.
                if (faction == Faction.AI)
                {
                    StartCoroutine(WaitTurnInfoShown(script.dTime));
                }
                else
                {
                   
                    EndTurnerController.OnDestroyHandler deleg = delegate() {
                        StartCoroutine(SceneManager.Instance.StartNextRound(Faction.User));
                    };
                    
                    EndTurnerController.OnDestroy += deleg;
                }
            }
            else
            {
                Debug.LogError("EndTurn Prefab is null in Main");
            }
        }

        public IEnumerator WaitTurnInfoShown(float time)
        {
            yield return new WaitForSeconds(time);

            // ProcessTurnChange is the completion callback, so the user banner follows the AI's
            // moves.
            AIManager.Instance.DoTurn(ProcessTurnChange);
        }

        protected override void StartNextRound()
        {
            StartCoroutine(ShowTurnInfo(Faction.User));
        }
        
		public override void EndOfTask(BaseUnit unit, TaskType tt)
        {
			switch(tt){
			  case TaskType.Move:
			  case TaskType.Shoot:
				// Other task types are ignored. Input returns only when achivStack is empty, and
				// reselecting the unit redraws its overlays from its new position.
				if(Achivement.Instance.achivStack.Count <=0) EnableMovingInput = true;
				SelectUnit(unit, true);
			  break;
			}
        }
		
        protected override void updateInputClick(int pMode, Vector3 mousePos)
        {
            // A consumed GUI click is discarded only on release (mode 0).
            if (UIButtonClick.GUIClicked == true && pMode == 0)
            {
                UIButtonClick.GUIClicked = false;
                return;
            }

            switch (pMode)
            {
                case 0:
                    // A tap is a release in FirstClick within touchZoneLimit of the press point,
                    // while input is enabled.
                    if (curState == CurrentInputState.FirstClick &&
                        Vector3.Distance(touchStartPos, mousePos) < touchZoneLimit &&
                        enableMovingInput)
                    {
                        processMouseClick(mousePos);
                    }

                    if (curState == CurrentInputState.CameraMoving)
                    {
                        cameraManager.StopMoving();
                    }

                    touchStartPos = Vector3.zero;
                    curState = CurrentInputState.WaitForInput;

                    break;

                case 1:
                    touchStartPos = mousePos;
                    curState = CurrentInputState.FirstClick;
                    BaseObject obj = getMouseClickObject(mousePos);

                    // The press time is kept only for an unlocked enemy, so only such a hold can
                    // select it below.
                    if (obj != null && obj.IsEnemy && !obj.LockUnit)
                    {
                        clickTime = Time.time;
                    }
                    else
                    {
                        clickTime = 0;
                    }
                    
                    break;

                case 2:
                    if (curState == CurrentInputState.FirstClick || curState == CurrentInputState.ResetClick)
                    {
                        // Dragging past touchZoneLimit begins a camera push, which becomes a full
                        // camera move after cameraPushTimeout seconds.
                        if (Vector3.Distance(touchStartPos, mousePos) >= touchZoneLimit)
                        {
                            curState = CurrentInputState.CameraPush;
                            cameraMoveTime = Time.time + cameraPushTimeout;
                        }
                    }
					

                    if (curState == CurrentInputState.CameraPush)
                    {
                        if (Time.time > cameraMoveTime)
                        {
                            curState = CurrentInputState.CameraMoving;
                        }

                        cameraManager.GoToScreenPoint(mousePos);
                    }
                    else if (curState == CurrentInputState.CameraMoving)
                    {
                        cameraManager.GoToScreenPoint(mousePos);

                        // A pointer that moved less than 5 units since the last call stops the
                        // camera and re-anchors the touch in ResetClick, so a new drag must again
                        // exceed touchZoneLimit.
                        if (Vector3.Distance(mousePos, prevMousePos) < 5f)
                        {
                            cameraManager.StopMoving();
                            touchStartPos = mousePos;
                            curState = CurrentInputState.ResetClick;
                        }
                    }
                    else if (curState == CurrentInputState.FirstClick && clickTime > 0 && Time.time > clickTime + timeToSelectEnemy && Tutorial.Instance == null)
                    {
                        clickTime = 0;
                        BaseObject enemyObj = getMouseClickObject(mousePos);

                        if (enemyObj != null)
                        {
                            if (enemyObj.objType == ObjectType.Unit || enemyObj.objType == ObjectType.Building)
                            {
                                if (selectedUnit != null)
                                {
                                    selectedUnit.Select(false);
                                }

                                curState = CurrentInputState.SelectEnemyUnit;
                                SelectUnit(enemyObj, true);
                                enemyObj.Select(true);
                            }
                        }

                    }
                    break;
            }

            // Kept for the stillness check in the next drag call.
            prevMousePos = mousePos;
        }

        protected override void ProcessTurnChange()
        {
            // Ends the AI round, then StartNextRound shows the user banner.
            SceneManager.Instance.EndOfRound(Faction.AI);
            StartNextRound();
        }

        void OnPause()
        {
            GameObject obj = (GameObject)(
                Instantiate(
                    pause,
                    Vector3.zero,
                    Quaternion.Euler(0, 0, 0)));
            
            obj.transform.parent = camera_.transform;
            obj.transform.localPosition = new Vector3(5.706131f, -1.197282f, 6.448337f);
			obj.transform.localRotation = Quaternion.Euler(0f,0f,0f);

            // Input stays off while the pause screen is up.
            EnableMovingInput = false;
        }

		void resumeGame(){
			// This is the same call the user banner's OnDestroy handler makes.
			StartCoroutine(SceneManager.Instance.StartNextRound(Faction.User));
		}


    }
}
