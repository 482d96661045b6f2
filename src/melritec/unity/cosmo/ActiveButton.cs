/*
 * Runs a one-off map event when a unit triggers this button: a damaging explosion, a meteor
 * shower, a volcano eruption, staggered robot animations, a light or mushroom animation, or cells
 * that collapse into holes. DoAction keeps the unit and calls ActivateTile, which points the
 * camera at the event and, after a delay, invokes the matching effect method by name. Each effect
 * spawns particles or plays animations, applies any damage or map change, and ends by starting
 * waitAnimationTime. The shared field position is filled from positionObject in Start and
 * overwritten by the explosion, robot and meteorite paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.cosmo.achivements;
using Object = UnityEngine.Object;

namespace melritec.unity.cosmo
{
		public class ActiveButton:BaseActiveTile
		{
				public enum ActiveTileType: int
				{
						explosion = 0,
						meteorite = 1,
						vulcano = 2,
						robotAnimation = 3,
						playAnimation = 4,
						turnOnLight = 5,
						changeTile = 6,
						/// <summary>
						/// explMine has the same value, 0, as explosion, so either name selects the
						/// explosion path.
						/// </summary>
						explMine = explosion,
				}
			
				public GameObject positionObject = null;
				public ActiveTileType tileType = ActiveTileType.explosion;
				public GameObject explosion;
				public GameObject exlMine;
				public int damageCenter;
				public int damageRange;
				public GameObject meteorite;
				public int meteoriteCount;
				public GameObject mushroom;
				public GameObject light_;
				public GameObject vulcanoExlp;
				public GameObject vulcanoNew;
				public GameObject anim;
				/// <summary>
				/// robotAnimations[0] supplies the camera target for the robot event, so the list
				/// needs at least one entry for that type.
				/// </summary>
				public List<GameObject> robotAnimations = new List<GameObject> ();
				/// <summary>
				/// tile and tileNew are parallel lists: tileNew[i] replaces tile[i] when that cell
				/// collapses, so tileNew needs at least as many entries as tile.
				/// </summary>
				public List<Tile> tile = new List<Tile> ();
				public List<Tile> tileNew = new List<Tile> ();
				
				/// <summary>
				/// Kept from DoAction so the last collapsing cell can select the triggering unit
				/// again.
				/// </summary>
				private BaseUnit unit;
				private Vector3 position;
				/// <summary>
				/// Filled by Meteorite and read by meteoritFall to pick impact cells.
				/// </summary>
				private List<Point> reachablePoints;
				private Vector3[] explRad;

				void Start ()
				{
						InitPosition ();
						if (positionObject != null)
								position = positionObject.transform.position;
				}

				public override void DoAction (BaseUnit unit)
				{
						this.unit = unit;
						ActivateTile ();
				}

				public void ActivateTile ()
				{
						// Every type except explosion and changeTile has Mission delete the other
						// buttons of its own type before the event runs.
						if (tileType != ActiveTileType.explosion && tileType != ActiveTileType.changeTile)
								Mission.Instance.DeleteSameTypeActiveButtons (tileType);
						animation.Play ();
						if (tileType == ActiveTileType.robotAnimation) {
								position = robotAnimations [0].transform.position;
								MoveCamera (position);
								Invoke ("RobotAnimation", 1);
						}
						if (tileType == ActiveTileType.explosion) {
								position = exlMine.transform.position;
								MoveCamera (position);
								Invoke ("Explosion", 1);
						}
						if (tileType == ActiveTileType.meteorite) {
								// The camera focuses on the selected unit, but the impact cells
								// are later taken around this button's own position.
								position = InputManager.Instance.GetSelectedUnit ().gameObject.transform.position;
								MoveCamera (position);
								Invoke ("Meteorite", .5f);
						}
						if (tileType == ActiveTileType.playAnimation) {
								MoveCamera (mushroom.transform.position);
								Invoke ("PlayAnimation", 1f);
						}
						if (tileType == ActiveTileType.turnOnLight) {
								MoveCamera (light_.transform.position);
								Invoke ("TurnOnLight", 1f);
						}
						if (tileType == ActiveTileType.vulcano) {
								// The volcano uses the position read from positionObject in Start.
								MoveCamera (position);
								Invoke ("Vulcano", 1f);
						}
						if (tileType == ActiveTileType.changeTile) {
								MoveCamera (tile [0].transform.position);
								Invoke ("Tile", 1f);
						}
				}

				/// <summary>
				/// Starts a particle effect and a tileMove coroutine for each cell, then a shared
				/// wait that uses the duration of the last spawned effect.
				/// </summary>
				void Tile ()
				{
						GameObject g = null;
						Effects.Instance.PlayUnitEffect (Effects.Instance.DestroyUnit, 0);
						for (int i = 0; i < tile.Count; i++) { 
								g = Instantiate (anim, MapManager.Instance.GetPositionByCellIndex (tile [i].MapPosition, false), Quaternion.identity) as GameObject;
								Destroy (g, g.GetComponent <ParticleSystem> ().duration + 1f);
								StartCoroutine (tileMove (g.GetComponent<ParticleSystem> ().startDelay + 0.2f, i));
						}
						StartCoroutine (waitAnimationTime (g.GetComponent<ParticleSystem> ().duration, false));
				}

				/// <summary>
				/// After the wait, this coroutine deals 500 damage to the occupant of its own cell.
				/// Then, 0.1 s later, it marks the old and new tile as Flyable holes and swaps
				/// which one is visible.
				/// </summary>
				System.Collections.IEnumerator tileMove (float time, int index)
				{
						yield return new WaitForSeconds (time);
						BaseUnit.flyTime = 0;
						for (int i = 0; i < tile.Count; i++) {
								BaseObject o = MapManager.Instance.GetObjectByCellIndex (tile [i].MapPosition);
								if (o!=null && i == index) // each tile's own coroutine hits what stands on it
										DamageUnit (o, 500);
						}
						yield return new WaitForSeconds (0.1f);
						tile [index].tileType = TileType.Flyable;
						MapManager.Instance.SetCellObstacleType (tile [index].MapPosition, ObstacleType.Hole);
						tile [index].gameObject.SetActive (false);		
						tileNew [index].gameObject.SetActive (true);
						tileNew [index].tileType = TileType.Flyable;
						MapManager.Instance.SetCellObstacleType (tileNew [index].MapPosition, ObstacleType.Hole);
						// Only the coroutine for the last index selects the unit again. Every cell
						// uses the same anim prefab, so all coroutines share one start delay.
						if (index == tile.Count - 1)
								unit.Select (true);
			
				}

				void Vulcano ()
				{
						Effects.Instance.PlayUnitEffect (Effects.Instance.DestroyUnit, 0);
						GameObject g = Instantiate (vulcanoExlp, position, Quaternion.identity) as GameObject;
						Destroy (g.gameObject, g.GetComponent <ParticleSystem> ().duration + 1f);
						StartCoroutine (waitAnimationTime (g.GetComponent <ParticleSystem> ().duration, false));
						StartCoroutine (showLava (g.GetComponent <ParticleSystem> ().startDelay + 0.2f));
				}

				System.Collections.IEnumerator showLava (float time)
				{
						yield return new WaitForSeconds (time);
						vulcanoNew.SetActive (true);
				}
		
				/// <summary>
				/// Collects candidate impact cells: those returned for radius 4 around this button,
				/// minus those returned for radius 1, skipping any cell with an obstacle.
				/// </summary>
				void Meteorite ()
				{
						Point curPos = MapManager.Instance.GetCellIndexByPosition (gameObject.transform.position);
						Vector3[] range = MapManager.Instance.GetCellNeighbors (curPos, 4);	
						Vector3[] range2 = MapManager.Instance.GetCellNeighbors (curPos, 1);
						reachablePoints = new List<Point> ();
						for (int i = 0; i < range.Length; i++) {
								for (int j = 0; j < range2.Length; j++) {
										// Cells also found within radius 1 are overwritten with
										// the sentinel (-100,-100,-100), so the check below drops
										// them.
										if (range2 [j] == range [i])
												range [i] = new Vector3 (-100, -100, -100);
								}
								if (range [i] != new Vector3 (-100, -100, -100) && !MapManager.Instance.CheckObstacle (MapManager.Instance.GetCellIndexByPosition (range [i])))
										reachablePoints.Add (MapManager.Instance.GetCellIndexByPosition (range [i]));
						}
						StartCoroutine (meteoritFall (meteoriteCount));
				}
		
				IEnumerator meteoritFall (int count)
				{
						for (int i = 0; i < count; i++) {
								// Integer Random.Range excludes its upper bound, so the index
								// stays in 0..Count-1, and a cell can be hit twice. With
								// meteoriteCount 5, five meteors fall 0.2 s apart.
								position = MapManager.Instance.GetPositionByCellIndex (reachablePoints [Random.Range (0, reachablePoints.Count)], false);
								GameObject meteorit = Instantiate (meteorite, position, Quaternion.identity) as GameObject;
								Destroy (meteorit, meteorit.animation ["asteroid"].length);
								meteorit.animation.wrapMode = WrapMode.Once;
								meteorit.audio.volume = GameSettings.effectVolume;
								// Only the first meteor plays its sound, at the effect volume from
								// the settings.
								if (i == 0)
										meteorit.audio.Play ();
								yield return new WaitForSeconds (0.2f);
						}
						StartCoroutine (waitAnimationTime (.5f, false));
				}

				void RobotAnimation ()
				{
						StartCoroutine (playRobotAnimations (0.3f));
						StartCoroutine (waitAnimationTime (3f, false));
				}
		
				/// <summary>
				/// Waits for delay before each robot, so four robots at 0.3 s start at 0.3, 0.6,
				/// 0.9 and 1.2 s. The fixed 3 s wait in RobotAnimation runs alongside and does not
				/// depend on the count.
				/// </summary>
				IEnumerator playRobotAnimations (float delay)
				{
						for (int i = 0; i < robotAnimations.Count; i++) {
								yield return new WaitForSeconds (delay);
								if (!robotAnimations [i].gameObject.activeSelf)
										robotAnimations [i].gameObject.SetActive (true);
								robotAnimations [i].animation.Play (); 
						}
				}

				/// <summary>
				/// Damage centers on the cell under the spawned effect, which sits at exlMine's
				/// position: neighbors within radius 1 take damageRange, and the center takes
				/// damageCenter.
				/// </summary>
				void Explosion ()
				{
						GameObject g = Instantiate (explosion, position, Quaternion.identity) as GameObject;
						Destroy (g, g.GetComponent <ParticleSystem> ().duration + 1f);
						StartCoroutine (waitAnimationTime (g.GetComponent <ParticleSystem> ().duration, true));
						Point curPos = MapManager.Instance.GetCellIndexByPosition (g.transform.position);
						Point[] range = MapManager.Instance.GetCellNeighborsIndexes (curPos, 1);
						Effects.Instance.PlayUnitEffect (Effects.Instance.DestroyUnit, 0);
						BaseUnit.flyTime = 0;
						BaseObject o;
						for (int i = 0; i < range.Length; i++) {				
								o = MapManager.Instance.GetObjectByCellIndex (range [i]);
								if (o!=null)
										DamageUnit (o, damageRange);
						}			
						o = MapManager.Instance.GetObjectByCellIndex (curPos);
						if (o!=null)
								DamageUnit (o, damageCenter);
			
						// The possible-damage markers are cleared here and shown again by
						// waitAnimationTime, because this path passes true for its refresh flag.
						Unit un = InputManager.Instance.GetSelectedUnit() as Unit;
						if (un != null)
								un.ClearPossibleDmg ();
						Destroy (exlMine.gameObject, g.GetComponent <ParticleSystem> ().startDelay + 0.2f);
						if (Achivement.Instance != null) {
								Debug.Log ("1");
								Achivement.Instance.bomb = 1;
						}

				}
	
				/// <summary>
				/// Applies the damage, then records a lost unit or building for its faction in
				/// StatisticsManager when CurHealth, read after TakeDamage, is at or below the
				/// damage dealt.
				/// </summary>
				void DamageUnit (BaseObject obj, int damage)
				{

						Unit u = obj as Unit;
						Building b = obj as Building;
						obj.TakeDamage (damage);
						if (u != null && u.CurHealth <= damage)
								StatisticsManager.UnitLost (u.factionId);
						if (b != null && b.CurHealth <= damage)
								StatisticsManager.BuildingLost (b.factionId);
				}

				void TurnOnLight ()
				{
						StartCoroutine (waitAnimationTime (1f, false));
						light_.animation.Play ();
				}
		
				void PlayAnimation ()
				{
						StartCoroutine (waitAnimationTime (mushroom.animation.clip.length, false));
						mushroom.animation.Play ();
						mushroom.transform.GetChild (1).gameObject.SetActive (true);
				}
		
				/// <summary>
				/// Shared end of every event: after the effect time, the camera returns to the
				/// selected unit. One second later, camera motion is cleared and movement input is
				/// enabled again.
				/// </summary>
				IEnumerator waitAnimationTime (float time, bool refreshPossibleDmg = false)
				{
						yield return new WaitForSeconds (time);
						MoveCamera (InputManager.Instance.GetSelectedUnit ().gameObject.transform.position);
						yield return new WaitForSeconds (1);
						BaseCameraManager.isMoving = false;
						InputManager.Instance.EnableMovingInput = true;
						if (refreshPossibleDmg) {
								Unit un = InputManager.Instance.GetSelectedUnit() as Unit;
								un.ShowPossibleDmg ();
						}
				}
		}

}
