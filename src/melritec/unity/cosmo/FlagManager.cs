/*
 * A capturable flag tile that a unit can pick up and drop. Awake publishes Instance. Start
 * positions the tile, marks its cell as holding a Flag and finds the first direct child with an
 * Animation. DoAction enables respawn points and attaches the flag to the unit. It then shows the
 * markers of the first capture objective in progress by moving the camera to each one, and finally
 * returns the camera to the unit. AttachFlag parents the flag under the unit, spawns a carried
 * copy, hides its own meshes and clears the cell mark. DeatachFlag undoes these steps and restores
 * the Flag mark.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

namespace melritec.unity.cosmo
{
    public class FlagManager : BaseActiveTile
    {
    	public int IncomingDamage = 5;
    	public static FlagManager Instance;
        public bool isDamaged;

        public GameObject PickedFlagPrefab;     //prefab на юнита 
        public RespawnPoint[] RespPointToActive;

        public GameObject ShadowFromObj;        //объект на картый с которого нужно убрать тень

        public float YOffset = 0;
        
        private BaseUnit m_unitPicked;          //запартаченые юниты
        public GameObject ParantedFlag { get { return m_WasParanted; } }
        public BaseUnit UnitWhoPicked { get { return m_unitPicked; } } 
            
        private GameObject m_WasParanted;       //объект длоя анимации
        private GameObject m_Platform;          //с карты убираем
        
        private Animation m_Animation;

        /// <summary>
        /// Falls back to 1.5 seconds when Start found no child with an Animation.
        /// </summary>
        public float AnimationLenght{ get { if(m_Animation != null) return m_Animation["Tesseract_dissect"].length; else return 1.5f;} }
        
        #region Unity override

        void Awake() {
            Instance = this;
        }

    	 void Start()
    	{
              InitPosition();
    	      MapManager.Instance.SetMiscBusy( MapPosition, MiscType.Flag );
              // Only direct children are searched; the first with an Animation wins.
              for (int i = 0; i < transform.childCount; i++) {
                  Transform t = transform.GetChild(i);
                  if (t.animation != null) {
                      m_Animation = t.animation;
                      break;
                  }
              }
    	}
        #endregion

        #region Interface Actions

        public override void DoAction(BaseUnit unit)
        {
            if( RespPointToActive != null ) {
                foreach (var p in RespPointToActive)
                {
                    p.enabled = true;
                }
            }

            AttachFlag( unit );
            
            int pointCount = ChangeActiveReachPoints(true);
            // The unit must be a Unit for this cast. The camera returns after pointCount + 1
            // seconds, e.g. 2 markers give 3 s, which is after each marker's 1 s reveal.
            if(pointCount > 0)
                this.StartCoroutine( MoveCameraToUnit( ((Unit)unit).gameObject, pointCount + 1 ) );
        }
        #endregion
        
        #region Helpers

        public void AttachFlag( BaseUnit unit )
        {
            if(ShadowFromObj != null)
                ShadowFromObj.SetActive(false);
            
            m_unitPicked =  unit;
            
            Transform attachPoint = SearchChild(unit.transform, "flag_pivot");
            // Damaged flags always attach at the unit root, ignoring the pivot.
            if(attachPoint == null || isDamaged)
                attachPoint = unit.transform;
            
            if(PickedFlagPrefab != null)
            {
                m_WasParanted = Instantiate(PickedFlagPrefab, attachPoint.transform.position,attachPoint.transform.rotation) as GameObject;
                m_WasParanted.transform.parent = attachPoint.transform;

                // Remembered so MoveCameraToUnit can deactivate it later; it is only set when a
                // carried prefab is spawned.
                m_Platform = this.gameObject;
                
                ChangeVisible(this.gameObject, false);
            }
            if(isDamaged) {
                ChangeAnimationState(false);
                this.GetComponentInChildren<RandomAnimPlayer>().enabled = false;
            }
            // The flag itself moves under the attach point and is raised by YOffset; DeatachFlag
            // lowers it by the same amount.
            this.transform.parent = attachPoint.transform;
            this.transform.position += new Vector3(0, YOffset, 0);

            // DeatachFlag later works through unit.CaptureFlag, which is this GameObject.
            unit.CaptureFlag = this.gameObject;

            // The Flag mark comes off the cell while the flag is carried.
            MapManager.Instance.SetMiscBusy( MapPosition, MiscType.None );
        }

        public void DeatachFlag( Unit unit )
        {
            if(ShadowFromObj != null)
                ShadowFromObj.SetActive(true);
            
            m_unitPicked = null;
            
            unit.CaptureFlag.transform.parent  = null;
            
            if(ParantedFlag != null)
            {
                GameObject.Destroy(ParantedFlag);
                ChangeVisible(unit.CaptureFlag, true);

                // Restores the flag to a fixed rotation of 270 degrees about X once it is
                // unparented.
                unit.CaptureFlag.transform.localEulerAngles = new Vector3(270.0f,0,0);
            }

            unit.CaptureFlag.SetActive(true);
            
            InitPosition();
            
            ChangeActiveReachPoints(false);

            if(isDamaged) {
                // The damaged flag's particles and random animation are turned back on.
                ChangeAnimationState(true);
                this.GetComponentInChildren<RandomAnimPlayer>().enabled = true;
            }

            unit.CaptureFlag.transform.position -= new Vector3(0, YOffset, 0);

            MapManager.Instance.SetMiscBusy( MapPosition, MiscType.Flag );


        }
        
        public void ChangeVisible( GameObject obj, bool state )
        {
            // The argument also serves as includeInactive, so showing reaches inactive children
            // while hiding only reaches active ones.
            var meshes = obj.GetComponentsInChildren<MeshFilter>(state);
            foreach (var child in meshes)
            {
                child.renderer.enabled = state;
            }
        }
        
        private void ChangeAnimationState(bool state) {
            foreach (var ps in m_Animation.GetComponentsInChildren<ParticleSystem>()) {
                ps.enableEmission = state;
            }
            // Rewinds the dissect clip so it plays from the start next time.
            m_Animation["Tesseract_dissect"].time = 0;
        }
        
        public void PlayAnim()
        {
            m_Animation.Play();
        }
        /// <summary>
        /// Depth-first in child order; returns the first match or null.
        /// </summary>
        private static Transform SearchChild(Transform tr, string name)
        {
            for (int i = 0; i < tr.childCount; ++i)
            {
                Transform t = tr.GetChild(i);
                if (t.name == name)
                    return t;

                if (t.childCount > 0)
                {
                    Transform r = SearchChild(t, name);
                    if (r != null)
                        return r;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Only the first capture-cube or capture-flag objective in progress is handled, because of
        /// the break. With true, each marker gets a camera coroutine and is counted. With false,
        /// the markers are deactivated and 0 is returned.
        /// </summary>
        public int ChangeActiveReachPoints(bool state)
        {
            int count = 0;
            foreach (var objective in Mission.Instance.missionObjectives)
            {
                if (objective.missionObjectiveType == MissionObjectiveTypes.CaptureCube ||
                    objective.missionObjectiveType == MissionObjectiveTypes.CaptureFlag)
                {
                    if (objective.status == MissionObjectiveStatus.InProgress)
                    {
                        foreach (var point in objective.effectMarkers)
                        {
                            if (state)
                            {
                                // The marker is activated one second after the camera is sent to
                                // it.
                                this.StartCoroutine(MoveCameraToCheckPoint(point, 1.0f));
                                count ++;
                            }
                            else
                                point.SetActive(state);
                        }
                        break;
                    }
                }
            }
            return count;
        }

        private IEnumerator MoveCameraToCheckPoint(GameObject obj, float waitTime)
        {
            MoveCamera(obj.transform.position);
            yield return new WaitForSeconds(waitTime);
            obj.SetActive(true);
            // Camera moving is cleared and input re-enabled after each wait.
            BaseCameraManager.isMoving = false;
            InputManager.Instance.EnableMovingInput = true;
        }

        private IEnumerator MoveCameraToUnit(GameObject obj, float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            MoveCamera( obj.transform.position );
            BaseCameraManager.isMoving = false;
            InputManager.Instance.EnableMovingInput = true;
            // The platform is deactivated only after the camera is back on the unit; nulling it
            // makes this happen once.
            if( m_Platform != null ) {
                m_Platform.SetActive(false);
                m_Platform = null;
            }
        }
        #endregion
    }
}
