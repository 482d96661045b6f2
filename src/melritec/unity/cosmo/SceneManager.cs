/*
 * Sets up a mission scene and then spawns units from respawn points between rounds. Start takes
 * one of two paths. On a fresh mission it gives prefabs to user respawn points, registers every
 * unit and building tagged in the scene with its faction manager, and starts two chained spawn
 * coroutines. When a saved game belongs to this scene, it rebuilds state from GameSettings
 * instead: static and runtime units with their bonuses, buildings, respawn points, bonuses, active
 * buttons and the flag. After that, the public EndOfRound and StartNextRound move play on for one
 * faction at a time. All of these share the respPoints list, roundID and the static Instance and
 * selfUnitsType fields.
 */
using UnityEngine;
using System.Collections;
using System;
using melritec.unity;
using System.Collections.Generic;
using melritec.unity.iTweens;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Tweening;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.Internal;

namespace melritec.unity.cosmo {

	/// <summary>
	/// Keeps the scene-level round counter and respawn list, and owns the spawn coroutines.
	/// </summary>
	public class SceneManager : MonoBehaviour {
	
	    /// <summary>
	    /// Set in Awake, so it exists before any Start runs; EndOfRound reaches the faction
	    /// managers through it.
	    /// </summary>
	    public static SceneManager Instance;	
	    
	    /// <summary>
	    /// Unit types given, in order, to user respawn points that have no prefab; null makes Start
	    /// pick random types instead, and a saved game can overwrite it.
	    /// </summary>
	    public static UnitClassType[] selfUnitsType;

	    /// <summary>
	    /// Indexed by casting Faction or a saved faction index to int; InitUI treats index 0 as the
	    /// player's units and hands index 1 to AIManager.
	    /// </summary>
	    public FactionManager[] factions;

	    /// <summary>
	    /// Seconds waitAndSpawn pauses after each spawn; after round 1 it is also added to
	    /// SpawnedUnitTime.
	    /// </summary>
	    public float spawnDelay = 1.2f;

	    public GameObject ParentOfStaticObjects;

	    /// <summary>
	    /// Turns on the hostage lock handling in AddSpawnedUnit and InitUI.
	    /// </summary>
	    public bool hasHostage;

	    /// <summary>
	    /// An index into factions[0].Units, also written to and read from PlayerPrefs under the key
	    /// "lockUnit".
	    /// </summary>
	    [NonSerialized]
	    public int lockUnit;

	    /// <summary>
	    /// Facing for spawned units, indexed by faction int, so only faction values 0 and 1 are
	    /// valid here.
	    /// </summary>
	    private Vector3[] factionDir = new Vector3[]{ Constants.sUpDirection, Constants.sDownDirection };

	    /// <summary>
	    /// Starts at 1 and rises only in EndOfRound after the AI faction ends; several first-round
	    /// steps test for roundID == 1.
	    /// </summary>
	    private int roundID = 1;

	    /// <summary>
	    /// Filled in Start and filtered by difficulty; AddSpawn and spawned units that carry their
	    /// own RespawnPoint grow it, and waitAndSpawn prunes points whose IsUseless is true.
	    /// </summary>
	    private List<RespawnPoint> respPoints;

	    /// <summary>
	    /// Only ever added to here (by waitAndSpawn), never reset.
	    /// </summary>
	    private float spawnedTime;

	    /// <summary>
	    /// Becomes true once the first-round UI setup in UpdateRespawnPoints has run, so that block
	    /// runs once.
	    /// </summary>
	    private bool isFirst;

	    /// <summary>
	    /// Holds the label of the objective text created by showObjectiveText.
	    /// </summary>
	    private UILabel label;

	    public float SpawnedUnitTime {
	        get { return spawnedTime; }
	        set { spawnedTime=value; }
	    }

	    public int RoundId {
	        get { return roundID; }
	    }

	    public List<RespawnPoint> RespawnPoints {
	        get { return respPoints; }
	    }

	    private void Awake () {
	        Instance = this;
	    }

	    /// <summary>
	    /// Written by the AI pass of round 1 and read by the user pass, which tweens the camera
	    /// back to it; this works because Start chains the two passes.
	    /// </summary>
	    Vector3 startCameraPos = Vector3.zero;

        void Start() {
            // A missing parent is only logged; the rest of the setup still runs.
            if (ParentOfStaticObjects == null)
            {
                Debug.LogError("ParentOfStaticObjects is null");
            }
            else
            {
                AddRandomAnim(ParentOfStaticObjects);
            }

	        // Needs an active object named Ground; GameObject.Find returns null otherwise and
	        // GetComponentsInChildren would then throw.
	        respPoints = new List<RespawnPoint>(
	            GameObject.Find("Ground").GetComponentsInChildren<RespawnPoint>());

	        //Фильтр по уровню сложности
	        for(int i=respPoints.Count-1;i>=0;i--) {
	            // Runs backwards so RemoveAt does not shift unvisited items; e.g. with current
	            // difficulty 2, a point of difficulty 3 is dropped.
	            if(respPoints[i].difficulty > MissionsInfo.CurMissionDifficulty) {
	                respPoints.RemoveAt(i);
	            }
	        }

	        // Takes the fresh path when nothing is saved or the save belongs to another scene;
	        // otherwise it takes the restore path in the else branch.
	        if(!GameSettings.Instance.IsSavedGameState || GameSettings.Instance.SavedMissionName != MissionsInfo.CurMission.sceneName) {

                // Starts at -1 so the first ++k yields 0; selfUnitsType needs at least as many
                // entries as there are user points without a prefab.
                int k = -1;
	            foreach(RespawnPoint rp in respPoints) {
	                if(rp.faction == Faction.User) {
	                    if(rp.unitToSpawn == null) {
                            if(selfUnitsType == null) {
	                            // The integer Random.Range excludes its maximum, so this yields
	                            // types 0 to 5.
	                            rp.unitToSpawn =
	                                PrefabsLibrary.Instance.GetUnitPrefab((UnitClassType)UnityEngine.Random.Range(0, 6));
                            } else {
                                rp.unitToSpawn = PrefabsLibrary.Instance.GetUnitPrefab(selfUnitsType[++k]);
                            }
	                    }
	                }
	            }

	            // Only GameObjects tagged "Unit" are placed on the map here; a tagged object
	            // without a Unit component, or one off the map, is logged and skipped.
	            GameObject[] objsUnit = GameObject.FindGameObjectsWithTag("Unit");
	            Unit[] unitsStatic = new Unit[objsUnit.Length];
	            if (objsUnit != null) {
	                for (int j = 0; j < objsUnit.Length; j ++) 
	                {
	                    unitsStatic[j] = objsUnit[j].GetComponent<Unit>();
	                    if (unitsStatic[j] == null)
	                    {
	                        Log.error("GameObject with \"Unit\" tag without Unit component detected: {0}", objsUnit[j].ToString());
	                        continue;
	                    }

	                    // Units skipped above keep their previous unitStaticNum; for the others,
	                    // the assignment below stores j, their index in this tag search, which the
	                    // restore path later compares with its counter s.
	                    Point spawnCell = MapManager.Instance.GetCellIndexByPosition(unitsStatic[j].transform.position);
	                    if (spawnCell == Point.Unspecified)
	                    {
	                        Log.error("Unit outside of the map detected: {0}", objsUnit[j].ToString());
	                        continue;
	                    }

                        //на индексы static ориентируемся в сохранении и загрузке игры
                        unitsStatic[j].unitStaticNum = j;

	                    factions[(int)unitsStatic[j].factionId].SetupUnit(unitsStatic[j], spawnCell);

	                    RespawnPoint rp;
	                    // A unit that carries a RespawnPoint becomes a spawn source too.
	                    if((rp = unitsStatic[j].GetComponent<RespawnPoint>()) != null)
	                        respPoints.Add(rp);
	                }
	            }

	            //start update Unit
	            Coroutine cor = null;
	            // Starts faction value 1 first, then faction 0 with that Coroutine to wait on, so
	            // the second pass begins only after the first finishes.
	            for(int i=1;i>=0;--i) {
	                cor = StartCoroutine(UpdateRespawnPoints((Faction)i,cor));
	            }

	            //add building on map
	            GameObject[] objsBuilding = GameObject.FindGameObjectsWithTag("Building");
	            // Buildings follow the same rules as units: a missing component or a position off
	            // the map is logged and skipped.
	            Building[] buildingStatic = new Building[objsBuilding.Length];

	            for (int j = 0; j < buildingStatic.Length; j ++) 
	            {
	                buildingStatic[j] = objsBuilding[j].GetComponent<Building>();
	                if (buildingStatic[j] == null)
	                {
	                    Log.error("GameObject with \"Building\" tag without Building component detected: {0}", objsBuilding[j].ToString());
	                    continue;
	                }

	                Point spawnCell = MapManager.Instance.GetCellIndexByPosition(buildingStatic[j].transform.position);
	                if (spawnCell == Point.Unspecified)
	                {
	                    Log.error("Building outside of the map detected: {0}", objsBuilding[j].ToString());
	                    continue;
	                }

	                factions[(int)buildingStatic[j].factionId].SetupBuilding(buildingStatic[j], spawnCell);	            
	            }
	                        
	        } else {

	            // Restore path: the order below matters, since units must exist before bonuses,
	            // healer links, flag checks and status handlers are restored.
	            roundID = GameSettings.Instance.SavedRoundId;

	            //restore chosen unit
	            if(GameSettings.Instance.SavedChosenUnits.Length == 0) {
	                // No saved choices restores null, which means random user unit types on a
	                // later fresh start.
	                selfUnitsType = null;
	            } else {
	                selfUnitsType = new UnitClassType[GameSettings.Instance.SavedChosenUnits.Length];
	                for(int i=0;i<GameSettings.Instance.SavedChosenUnits.Length;i++) {
	                    selfUnitsType[i] = (UnitClassType)GameSettings.Instance.SavedChosenUnits[i];
	                }
	            }

	            Mission.Instance.BoughtBonusCount = GameSettings.Instance.SavedBonusMultiplayer;

	            #region Unit Restore

	            // s counts every tagged unit, matched or not. For example, with three tagged units
	            // and saved static numbers 0 and 2, the unit at position 1 is destroyed.
	            int s = 0;//будет являться аналогом getIndexInArray для статичных юнитов, так как оболочки остаются в массиве
	            GameObject[] gos = GameObject.FindGameObjectsWithTag("Unit");
	            Unit unit;
	            bool isCheck;
                //добавляем в список только статичных сохраненных юнитов
                foreach (GameObject go in gos) {
	                unit = go.GetComponent<Unit>();
	                isCheck = false;
                    // SavedUnits is indexed by faction; the first saved entry whose static number
                    // equals s restores this unit.
                    foreach (GameSettings.UnitSaved us in GameSettings.Instance.SavedUnits[(int)unit.factionId]) {
	                    if (us.unitStaticNum == s) {
	                        isCheck = true;
	                        unit.unitStaticNum = s;
	                        
	                        // Flying move types pass true when turning the saved cell back into a
	                        // world position.
	                        go.transform.position = MapManager.Instance.GetPositionByCellIndex(us.mapPosition, (unit.MoveType == UnitMoveType.Fly || unit.MoveType == UnitMoveType.FlyButIgnoreUnits));
	                        factions[(int)unit.factionId].SetupUnit(unit, us.mapPosition);
	                        unit.RestoreSavedState(us.health, us.ammo, us.isDefender, us.moveDirection);
	                        unit.updateHealth();	                        
	                        break;
	                    }
	                }
                    
                    //если юнит погиб, то удаляем - он будет восстанавливаться при переходе в RespawnPoint.Restore()
	                if (!isCheck) {
	                    // A static unit with no saved entry died before the save.
	                    Destroy(go);
	                }

	                s++;
	            }



                //ставим в список anonym юнитов - тех, что вызываем в ходе игры
                //руководствуемся тем, что статичные юниты уже заняли свои места в массиве
                int sIndex = 0;
                // sIndex counts every saved entry of faction n, static or not, and indexes
                // SavedPickedBonus[n]; it is reset to 0 per faction.
                for (int n = 0; n < GameSettings.Instance.SavedUnits.Length; n++)
                {
                    foreach (GameSettings.UnitSaved us in GameSettings.Instance.SavedUnits[n])
                    {
                        // A negative static number marks a unit added during play, which has no
                        // object in the scene and is created from its prefab.
                        if (us.unitStaticNum < 0)
                        {
                            GameObject prefab = PrefabsLibrary.Instance.GetUnitPrefab((UnitClassType)us.unitType, us.level, (Faction)n);

                            // Dead saved units are still added and then deactivated further down,
                            // not skipped.
                            unit = factions[n].AddUnit(us.mapPosition, prefab, us.health <= 0);
                            unit.FactionId = (Faction)n;
                            unit.RestoreSavedState(us.health, us.ammo, us.isDefender, us.moveDirection);

                            //restore bonus modification
                            if(GameSettings.Instance.SavedPickedBonus[n][sIndex] != null) {
                                // A null entry means the unit had no picked bonuses; each flag is
                                // saved as an int where 1 means true.
                                foreach(GameSettings.PickedBonusSaved bps in GameSettings.Instance.SavedPickedBonus[n][sIndex]) {

                                    // The isActiveBonus object is shared by the list and by the
                                    // removal handlers below, which remove that same object.
                                    BaseUnit.isActiveBonus isact = new BaseUnit.isActiveBonus(bps.isActive == 1 ? true : false, bps.BonusParam, bps.isEndShoot == 1 ? true : false);
                                    if(bps.isActive == 1) unit.isBonusPicked.Add(isact); // AddBonusOnlyOnNextRound adds its own
                                   

                                    // An active bonus is applied now and removed by a one-shot
                                    // handler: after the unit's next shot ends when isEndShoot is
                                    // 1, otherwise at the faction's next end of turn.
                                    if(bps.isActive == 1) {
                                        //поднимем бонусы
                                        //ставим в очередь подобрали бонусы, те у которых произошло начисление
                                        unit.AddBonusEffect(bps.BonusParam);
                                        unit.AddPickedBonuses(bps.BonusParam);
                                        // par, un and fact are declared inside the loop body, so
                                        // each closure captures its own bonus, unit and faction.
                                        BaseFactionManager.EndTurnHandler nextRound = null;
                                        int[] par = bps.BonusParam; Unit un = unit; FactionManager fact = factions[n];
                                        // The delegate variable is assigned before the lambda so
                                        // the lambda can unsubscribe itself.
                                        nextRound = () => {
                                                    fact.OnEndTurn -= nextRound;
                                                    un.RemoveBonusEffect(par);
                                                    un.isBonusPicked.Remove(isact);
                                        };
                                        if(bps.isEndShoot==1) {
                                            BaseUnit.EndTaskEventHandler task = null;
                                            // Unsubscribes itself on the first EndShoot, undoes
                                            // the effect and returns true.
                                            task = (object sender) => {
                                                un.EndShoot -= task;
                                                un.RemoveBonusEffect(par);
                                                un.isBonusPicked.Remove(isact);
                                                return true;
                                            };
                                            unit.EndShoot += task;
                                        } else {
                                            fact.OnEndTurn += nextRound;
                                        }
                                        
                                    } else {
                                        //ставим в очередь не подобрали бонусы, те у которых невозможно произошло начисление
                                        unit.AddBonusOnlyOnNextRound(bps.BonusParam);
                                    }
                                }
                            }


                            // Runs after bonuses are restored, so a dead unit keeps its bonus
                            // state while inactive.
                            if(us.health <= 0) {
                                unit.gameObject.SetActive(false);
                            }
                        }
                        sIndex++; // every saved unit, as GameSettings saves them
                    }
                    sIndex = 0;
                }

                // Runs after every unit, static and runtime, is back in its faction, so
                // restoreNearestUnits can see all of them.
                foreach (FactionManager factionManager in factions)
                {
                    foreach (Unit current in factionManager.Units)
                    {
                        if (current.unitType == UnitClassType.Support)
                        {
                            current.gameObject.GetComponent<HealUnit>().restoreNearestUnits();
                        }
                    }
                }

                #endregion

                //Building Restore - if destroyed on map, this will not load further
	            foreach (GameObject buildingObject in GameObject.FindGameObjectsWithTag("Building"))
	            {
	                // Every tagged building is registered first; a saved entry is then found by
	                // matching map cell within its faction.
	                Point startIndex = MapManager.Instance.GetCellIndexByPosition(buildingObject.transform.position);
                    Building building = buildingObject.GetComponent<Building>();

                    factions[(int)building.factionId].SetupBuilding(building, startIndex);
                    bool isSaved = false;

                    foreach(GameSettings.BuildingSaved bs in GameSettings.Instance.SavedBuildings[(int)building.factionId]) {
                        if(bs.mapPosition == startIndex) {
                            isSaved = true;
                            building.RestoreSavedState(bs.health);
                            // A building restored with health that makes IsDead true is put into
                            // its death state at once.
                            if (building.IsDead) building.OnDeath(false);

                            //for statistic displaying
                            building.updateHealth();

                            break;
                        }
                    }

                    // A building missing from the save counts as destroyed: health 0 and
                    // OnDeath(false).
                    if(isSaved == false) {
                        building.RestoreSavedState(0);
                        building.OnDeath(false);
                    }
	            }


                #region Respawn Restore

	            // Runs backwards because of RemoveAt; an enabled point with no saved entry at its
	            // cell is dropped, while disabled points stay either way.
	            for(int i=respPoints.Count-1;i>=0;i--) {
	                isCheck = false;
                    foreach (GameSettings.RespawnSaved ss in GameSettings.Instance.SavedRespawns)
	                {
	                    if (this.respPoints[i].enabled && ss.mapPosition == this.respPoints[i].MapPoint)
	                    {
	                        isCheck = true;
	                        this.respPoints[i].RestoreSavedState((SpawnCondition)ss.spawnCondition, ss.nextSpawn);
	                        break;
	                    }
	                }

	                if(isCheck == false && this.respPoints[i].enabled) {
	                    this.respPoints.RemoveAt(i);
	                }
	            }

                #endregion

                #region Bonus Restore

                // The bonus objects already in the scene are destroyed and the spawn controllers
                // cleared, so only saved bonuses remain.
                if (BonusManager.Instance != null)
                {
                    for (int i=0;i<BonusManager.BonusObjects.Count;i++)
                    {
                        // The link to its spawn controller is cleared before the object is
                        // destroyed.
                        BonusManager.BonusObjects[i].Spawn = null;
                        GameObject.Destroy(BonusManager.BonusObjects[i].gameObject);
                    }

                    BonusManager.Instance.SpawnControl.Clear();

                    //восстанавливаем заспавленые бонусы
                    foreach (GameSettings.BonusSaved bs in GameSettings.Instance.SavedBonus)
                    {
                        // An unspecified position marks a bonus still waiting to spawn: a new
                        // controller is built, and each click on the bEnd button adds 1 to its
                        // CurrentDelay.
                        if (bs.MapPosition == Point.Unspecified)
                        {
                            SpawnController spInfo = new SpawnController();
                            spInfo.Type = (BonusInfoType)bs.BonusType;
                            spInfo.CurrentDelay = bs.CurSpawnCounter;
                            spInfo.SpawRoundDelay = bs.SpawnDelay;
                            BonusManager.Instance.SpawnControl.Add(spInfo);                            

                            UIButtonClick bonusClick = InputManager.Instance.bEnd.GetComponent<UIButtonClick>();
                            UIButtonClick.MouseUpClickHeadler click = null;
                            click = () => {
	                                   spInfo.CurrentDelay += 1;
                                        };
                            
                            // Keeps the delegate on the controller so the same instance can be
                            // found for removal.
                            spInfo.callBackRef = click;
                            
                            bonusClick.AddCallback(click);

	                        
	                    }
	                    else
	                    {
	                        // A bonus that was on the map is spawned again at its cell with
	                        // BonusInfoParam.Max, then gets its saved counters.
	                        Bonus bonusRestore = BonusManager.Instance.Spawn(bs.MapPosition, (BonusInfoType)bs.BonusType, BonusInfoParam.Max);
	                        bonusRestore.Spawn.CurrentDelay = bs.CurSpawnCounter;
	                        bonusRestore.Spawn.SpawRoundDelay = bs.SpawnDelay;
	                    }
	                }
	            }

                #endregion

                #region ActiveTile Restore

                //проходим по списку сохраненных кнопок
                foreach (GameSettings.ActiveTileSaved ats in GameSettings.Instance.SavedActiveTile)
	            {
                    BaseActiveTile bat = Mission.Instance.GetActiveTileInCell(ats.MapPosition);
                    // Restores only cells whose active tile is an ActiveButton of the saved type;
                    // anything else in the save is ignored.
                    ActiveButton ab;
                    //проверяем, если это точно кнопка и её тип тот же, что в сохранении
	                if ((ab = bat as ActiveButton)!=null && (int)ab.tileType == ats.ButtonType)
	                {
                        //помещаем её в список используемых кнопок
                        Mission.Instance.UsedActiveTiles.Add(bat); //нужно здесь вызывать т.к. в Mission.DeleteSameTypeTile происходит проверка if (UsedActiveTiles.Contains(abutton) == false)

                        //воспроизводим анимацию
	                    ab.animation.Play();

                        // Brings each button type back to its pressed state.
                        switch (ab.tileType)
                        {
                            case ActiveButton.ActiveTileType.explMine:
                                ab.exlMine.SetActive(false);
                                break;

                            case ActiveButton.ActiveTileType.turnOnLight:
                                // Speed 100 runs the light animation almost straight to its end.
                                ab.light_.animation["vertex_crystal"].speed = 100;
                                ab.light_.animation.Play();
                                break;

                            case ActiveButton.ActiveTileType.changeTile:
                                //ставим гол на сцену
                                ab.tile.ForEach(tile => {
                                    // Old tiles become holes and are hidden; the new tiles below
                                    // are shown and made Flyable while their cells are also marked
                                    // as holes.
                                    MapManager.Instance.SetCellObstacleType(tile.MapPosition, ObstacleType.Hole);
                                    tile.gameObject.SetActive(false);
                                    });

                                //новые тайлы делаем активными
                                ab.tileNew.ForEach(tile => {
                                    tile.gameObject.SetActive(true);
                                    tile.tileType = TileType.Flyable;
                                    MapManager.Instance.SetCellObstacleType(tile.MapPosition, ObstacleType.Hole);
                                    });
                                break;

                            case ActiveButton.ActiveTileType.vulcano:
                                ab.vulcanoNew.SetActive(true);
                                break;
                        }

	                    //удаляем кнопки
	                    if(ab.tileType!=ActiveButton.ActiveTileType.explMine && ab.tileType!=ActiveButton.ActiveTileType.changeTile) {
	                        // Types other than explMine and changeTile remove every button of the
	                        // same type; those two remove only this button.
	                        Mission.Instance.DeleteSameTypeActiveButtons(ab.tileType);
                        } else {
                            //одноразовые кнопки надо удалять по факту
                            Mission.Instance.RemoveActiveTile(ab);
	                    }
	                }
	            }

                //restore flag position
                if (FlagManager.Instance != null) {
                    //запоминаем старую позцию
                    Point pOld = GameSettings.Instance.SavedFlag.MapPosition;
                    // Moves the flag to the saved cell but keeps its current height.
                    Vector3 pNew = MapManager.Instance.GetPositionByCellIndex(GameSettings.Instance.SavedFlag.MapPosition, false);
                    pNew.y = FlagManager.Instance.transform.position.y;

                    // Active tile registration is removed here and again if a user unit holds the
                    // flag.
                    Mission.Instance.RemoveActiveTile(FlagManager.Instance);

                    // Frees the cell under the flag's old world position before moving it, so only
                    // the saved cell stays marked as Flag.
                    MapManager.Instance.SetMiscBusy(MapManager.Instance.GetCellIndexByPosition(FlagManager.Instance.transform.position), MiscType.None);

                    FlagManager.Instance.transform.position = pNew;
                    FlagManager.Instance.InitPosition();

                    MapManager.Instance.SetMiscBusy(pOld, MiscType.Flag);

                    // When a user unit stands on the saved flag cell, the capture is replayed and
                    // the flag's respawn points are disabled.
                    Unit u = MapManager.Instance.GetObjectByCellIndex(pOld) as Unit;
                    if(u!=null && u.factionId == Faction.User) {
                        FlagManager.Instance.DoAction(u);

                        Mission.Instance.RemoveActiveTile(FlagManager.Instance);

                        //убираем точку респавна для флажка
                        foreach(RespawnPoint rp in FlagManager.Instance.RespPointToActive) {
                            rp.enabled = false;
                        }
                    }
                }

                #endregion

	            // Called once every restored object is in place.
	            Mission.Instance.SetUpStatusCheckHandlers();

	            //разделяем возможную коллизию при восстановлении сохранения
	            StartCoroutine(WaitAndOffShadow());

                //устанавливаем начальную позицию камер на chosen unit
                if(roundID > 1) {
                    // Invoke by method name: renaming InitUI would break this call silently. In
                    // round 1 this path sets up no UI, since no UpdateRespawnPoints coroutine is
                    // started here.
                    base.Invoke("InitUI",0.5f);

                    // The camera goes to the first captain in faction 0, if there is one.
                    for(int i=0;i<factions[0].Units.Count;i++) {
                        if(factions[0].Units[i].isCaptain)  {
                            factions[0].Units[i].MoveCameraToUnit();
                            break;
                        }
                    }
                }
            } //end else while restoring states
	    }//end start()

	    /// <summary>
	    /// Only direct children and grandchildren are visited; deeper objects keep their animation
	    /// timing.
	    /// </summary>
	    private void AddRandomAnim(GameObject parent_) {

            for (int i = 0; i < parent_.transform.childCount; i++) {
                if (parent_.transform.GetChild(i).animation != null && parent_.transform.GetChild(i).animation.enabled) {
                    SetRndAnim(parent_.transform.GetChild(i).animation);
                }
                // The loop runs for every child, whether or not the child itself has an animation.
                for (int j = 0; j < parent_.transform.GetChild(i).childCount; j++) {
                    Transform child = parent_.transform.GetChild(i).GetChild(j);
                    if (child.animation != null && child.animation.enabled) {
                        SetRndAnim(child.animation);
                    }
                }
            }                       
	    }

	    /// <summary>
	    /// Desynchronises looping scenery by giving every enabled state a random speed and start
	    /// time.
	    /// </summary>
	    private void SetRndAnim(Animation anim) {
            foreach (AnimationState animState in anim) {
                if (animState.enabled) {
                    // Speed is drawn from 0.8 to 1.
                    animState.speed = UnityEngine.Random.Range(0.8f, 1f);
                    animState.time = UnityEngine.Random.Range(0, animState.length);

                    // r is 0 to 99, so values 0 to 33 (34 of 100) reverse the state, e.g. 0.9
                    // becomes -0.9.
                    int r = UnityEngine.Random.Range(0,100);
                    if(r <= 33) { animState.speed *= -1; }
                }
            }
	    }


        /// <summary>
        /// Returns early when the point has no map cell; otherwise it adds the point to respPoints
        /// and calls UpdateRespawn with the current round.
        /// </summary>
        public void AddSpawn(RespawnPoint respPoint)
        {
            Point cell = respPoint.MapPoint;
			if (cell == Point.Unspecified)
			{
				Log.warning(string.Format("No place to spawn new unit around cell: {0}", respPoint.MapPoint));
                return;
			}

			// The free neighbour search needs unitToSpawn to have a Unit component.
			if (MapManager.Instance.CheckObstacle(cell))//если место занято
			    cell = MapManager.Instance.GetCellNeighbourReachable(cell, respPoint.unitToSpawn.GetComponent<Unit>().MoveType);

            if (respPoint != null)
            {
                respPoints.Add(respPoint);
                respPoint.UpdateRespawn(roundID);
            }
        }

        /// <summary>
        /// Spawns one unit for a respawn point: it finds a free cell, adds the unit to the point's
        /// faction, then wires its direction, faction, own respawn point and status handlers.
        /// </summary>
        private void AddSpawnedUnit(RespawnPoint respPoint)
        {
			Point cell = respPoint.MapPoint;
			if (cell == Point.Unspecified)
			{
				Log.warning(string.Format("No place to spawn new unit around cell: {0}", respPoint.MapPoint));
                return;
			}
			
			if (MapManager.Instance.CheckObstacle(cell))//если место занято
			    cell = MapManager.Instance.GetCellNeighbourReachable(cell, respPoint.unitToSpawn.GetComponent<Unit>().MoveType);
			
			// If the point's cell is occupied, the unit goes to a reachable neighbour found with
			// the prefab's move type.
			Unit unit = factions[(int)respPoint.faction].AddUnit(cell.X, cell.Y, respPoint.unitToSpawn);
			
			// The DefendNearestBuilding setting carries over to the new unit's isDefender.
			unit.isDefender = respPoint.DefendNearestBuilding;
         
            // IndexOf returns -1 when the unit is not in factions[0], and that value would be
            // stored.
            if(hasHostage && respPoint.lockUnit) {
                unit.LockUnit = true;

                //запишем информацию, если нужно сохранить позицию (saving LockUnitIdx);
                this.lockUnit = factions[0].Units.IndexOf(unit);
                PlayerPrefs.SetInt("lockUnit", lockUnit);
            }

            respPoint.UnitInstance = unit;

			// The faction must be 0 or 1 to index factionDir.
			unit.SetMoveDirection(factionDir[(int)respPoint.faction]);
			unit.FactionId = respPoint.faction;

            // A spawned unit that carries a RespawnPoint becomes a spawn source from the current
            // round.
            RespawnPoint newRespPoint = unit.GetComponent<RespawnPoint>();
            if (newRespPoint != null)
            {
                respPoints.Add(newRespPoint);
                newRespPoint.UpdateRespawn(roundID);
            }

			Mission.Instance.SetUpStatusCheckHandlers(unit);

            // Only AI spawns move the camera.
            if (unit.factionId == Faction.AI)
            {
                unit.MoveCameraToUnit();
            }

        }

        /// <summary>
        /// One spawn pass for a faction; when given a Coroutine, it waits for that coroutine to
        /// finish first.
        /// </summary>
        private IEnumerator UpdateRespawnPoints(Faction faction, Coroutine waitOtherCoroutine)
        {
            if (waitOtherCoroutine != null)
                yield return waitOtherCoroutine;

            // The AI faction spawns one point at a time with delays; the other faction spawns
            // every eligible point within one frame.
            if (faction == Faction.AI)
            {
                if (roundID == 1)
                {
                    // In round 1, input is locked and the camera position is stored for the user
                    // pass to return to.
                    InputManager.Instance.EnableMovingInput = false;

                    startCameraPos = Camera.mainCamera.transform.position;
                }

				yield return StartCoroutine(waitAndSpawn(spawnDelay , faction));
            }
            else
            {
                // Runs on the first pass only; isFirst becomes true further down.
                if (roundID == 1 && isFirst == false)
                {
                    //first moment we should move camera to start position
                    iTween.MoveTo(Camera.mainCamera.gameObject, startCameraPos, 1f);
                }

                // Count is read again on each pass, so points that AddSpawnedUnit appends during
                // the loop are checked too.
                for (int i = 0; i < respPoints.Count; i++)
                {
                    if (respPoints[i].enabled)
                    {
                        RespawnPoint respPoint = respPoints[i];
                        // UpdateRespawn(roundID) is evaluated only when the earlier conditions
                        // hold; its result decides the spawn.
                        if (respPoint.unitToSpawn != null && respPoint.faction == faction && respPoint.UpdateRespawn(roundID))
                        {
                            AddSpawnedUnit(respPoint);
                        }
                    }
                }

                // First-round setup: build the UI, pause background camera motion for 1.2 s,
                // unlock input, select a unit, show the objective, then resume background motion
                // and disable Shadow.
                if (roundID == 1 && isFirst == false)
                {
                    InitUI();


                    BaseCameraManager.backgroundMove = false;
                    yield return new WaitForSeconds(1.2f);

                    InputManager.Instance.EnableMovingInput = true;
                    UIController.Instance.SelectFirstUnit();
                    isFirst = true;

                    StartCoroutine(showObjectiveText());
                    yield return new WaitForSeconds(0.1f);
                    BaseCameraManager.backgroundMove = true;

                    // Called after the first spawn wave exists.
                    Mission.Instance.FillArrays();
                    Shadow.Instance.enabled = false;
                }
            }
        }

        /// <summary>
        /// Floats the mission objective text up, holds it, then floats it further up while fading
        /// it out.
        /// </summary>
        private IEnumerator showObjectiveText() {
            float Offset = 1;
            // The key uses the mission Id minus 1, e.g. Id 3 gives "mission2so".
            string key = "mission" + (Mission.Instance.Id - 1) + "so";
            string text = LocalizationManager.GetText(key);
            // The text sits 15 units in front of the GUI camera and starts one Offset below its
            // final height.
            Vector3 pos = UIMenuButtons.Instance.GUICamera.transform.position;
            pos.z += 15f; pos.y -= Offset;

            yield return new WaitForSeconds(0.5f);
            
            // Reuses HitAnimationPrefab; its first child must carry a UILabel.
            GameObject missionObjText = Instantiate(PrefabsLibrary.Instance.HitAnimationPrefab,pos, Quaternion.identity) as GameObject;
            missionObjText.transform.parent = UIMenuButtons.Instance.GUICamera.transform;
            missionObjText.transform.localScale = new Vector3(0.5f,0.5f,1);
            label = missionObjText.transform.GetChild(0).GetComponent<UILabel>();
            label.text = text;
            label.effectStyle = UILabel.Effect.Outline;
            label.effectDistance = new Vector2(2,2);
            label.alpha = 0;//optimization for one unplayable frame
            // Rises by Offset over 0.2 s while fading in to full alpha.
            iTween.MoveTo(missionObjText, iTween.Hash("position", new Vector3(pos.x,pos.y+Offset,pos.z), "time", 0.2f, "easetype", iTween.EaseType.linear));
            TweenAlpha.Begin(missionObjText, 0.2f, 1);
            yield return new WaitForSeconds(0.2f);

            // Together with the 0.2 s wait above, the text stays fully visible for 1.5 s after it
            // finishes fading in.
            yield return new WaitForSeconds(1.5f);

            iTween.MoveTo(missionObjText, iTween.Hash("position", new Vector3(pos.x,pos.y+Offset*2,pos.z), "time", 0.2f, "easetype", iTween.EaseType.linear));
            TweenAlpha.Begin(missionObjText, 0.2f, 0);
            yield return new WaitForSeconds(0.2f);

            // Total lifetime is about 2.4 s after the coroutine starts.
            Destroy(missionObjText);

        }//end meth


        /// <summary>
        /// Registers each faction 0 unit with UIController at its list index, then initialises
        /// AIManager with faction 1.
        /// </summary>
        private void InitUI() {
            for (int ti = 0; ti < factions[0].Units.Count; ti++)
            {
                if (UIController.Instance != null)
                {
                    UIController.Instance.AddUnit(factions[0].Units[ti], ti);
                }
                else
                {
                    Debug.Log("UIController.Instance == null");
                }

                // InitLock runs even when UIController is missing.
                factions[0].Units[ti].InitLock();
            }

            AIManager.Instance.Init(factions[1]);

            #region lockunit

            // PlayerPrefs.GetInt returns 0 when the key is absent; only a stored index above 0
            // marks a unit, and it must be within factions[0].Units.
            if(hasHostage) {
                lockUnit = PlayerPrefs.GetInt("lockUnit");
                for(int i=0;i<factions[0].Units.Count;i++) {
                    if(lockUnit>0 && factions[0].Units[lockUnit] == factions[0].Units[i] ) {
                        factions[0].Units[i].LockUnit = true;
                    }
                }

                // Marks the last icon and the last faction 0 unit as locked, independent of
                // lockUnit.
                UIController.Instance.UnitIsLocked(UIController.Instance.GetLastIcon(), factions[0].Units[factions[0].Units.Count-1]);
            }

            #endregion
        }//end UI

        /// <summary>
        /// Spawns each eligible point of the faction, waiting time seconds after each spawn, then
        /// drops the points that became useless.
        /// </summary>
        private IEnumerator waitAndSpawn(float time, Faction faction)
        {
            bool spawUnits = false;
            int nextRound = roundID + 1; // roundID moves on while this waits between spawns

            // Points added by AddSpawnedUnit during the waits are also reached, because Count is
            // read again on each pass.
            for (int i = 0; i < respPoints.Count; i++)
            {
                var respPoint = respPoints[i];
                if (respPoint.unitToSpawn != null && respPoint.faction == faction && respPoints[i].enabled && respPoint.UpdateRespawn(nextRound))
                {
                    AddSpawnedUnit(respPoint);

                    // After round 1, each spawn adds time, and one extra second is added at the
                    // end. For example, two spawns with 1.2 add 3.4.
                    if (roundID > 1) {
                        SpawnedUnitTime += time;
                        spawUnits = true;
                    }

                    yield return  new WaitForSeconds(time);
                }
            }

            if(spawUnits == true)                
                SpawnedUnitTime += 1;

            // Pruning happens after the loop, so indices stay valid while it runs.
            respPoints.RemoveAll(pt => pt.IsUseless);
        }

        /// <summary>
        /// Shows or hides the health bars of every unit and building in both factions.
        /// </summary>
        public void ShowHealthBars(bool state)
        {
            foreach (FactionManager factionManager in this.factions)
            {
                foreach (Unit current in factionManager.Units)
                {
                    current.ShowHealthBar(state);
                }
                foreach (Building building in factionManager.Buildings)
                {
                    building.ShowHealthBar(state);
                }
            }
        }


        //Rise Event Handlers are on the End of Round and before starting next round.
        public void EndOfRound(Faction faction)
        {
			// The end-turn event fires first, so the bonus handlers restored in Start remove their
			// effects before units are reset.
			Instance.factions[(int)faction].RiseOnEndTurn();

            StatisticsManager.EndTurn(faction);

			// StartCoroutine runs the coroutine up to its first yield at once, so the AI's
			// waitAndSpawn reads roundID before the increment below.
			StartCoroutine(UpdateRespawnPoints(faction, null));
			
            // RestoreRoundSettings is applied to the units of all factions, not only the one
            // ending.
            foreach (FactionManager current in Instance.factions)
            {
                foreach (Unit unit in current.Units)
                {
                    unit.RestoreRoundSettings();
                }
            }
			
            // The round advances only after the AI faction ends.
            if (faction == Faction.AI)
            {
                roundID++;
            }
        }

		// Saves game after every self round
        public IEnumerator StartNextRound(Faction faction)
        {
			// For the user faction: apply flag damage if a flag is damaged, unlock input, show the
			// turn number, then save one second later.
			if (faction == Faction.User)
			{
				Unit flagUnit = CheckCaptureFlag(faction);
				if (flagUnit != null)
				{
					// A flag-holding unit takes the flag's IncomingDamage after its animation
					// starts, then the coroutine waits the animation's length.
					FlagManager fm = flagUnit.CaptureFlag.GetComponent<FlagManager>();
                    if (fm.isDamaged) {
                        BaseUnit.flyTime = 0;
                        flagUnit.MoveCameraToUnit();
                        yield return new WaitForSeconds(0.5f);
                        fm.PlayAnim();
                        flagUnit.TakeDamage( fm.IncomingDamage );
                        yield return new WaitForSeconds(fm.AnimationLenght);
                    }
				}
 
                UIController.Instance.SelectFirstUnit();
                InputManager.Instance.EnableMovingInput = true;

                UIInfoBar.Instance.TurnNum = roundID;

                yield return new WaitForSeconds(1);

                // Saving happens here, before the units' StartNextRound calls below.
                GameSettings.Instance.SaveCurrentGameState();
			}

			// Yields once before each unit of the faction is told that the next round starts.
			yield return new WaitForSeconds(0);
			foreach (Unit current in factions[(int)faction].Units)
			{
			    current.StartNextRound();
			}

            StatisticsManager.StartTurn(faction);
        }

		/// <summary>
		/// Check is any unit got flag
		/// </summary>
		private Unit CheckCaptureFlag(Faction faction) {
			// Returns the first active unit with a CaptureFlag, but only for the user faction; any
			// other faction gets null.
			foreach (Unit un in factions[(int)faction].Units)
			{
                if(faction == Faction.User && un.gameObject.activeSelf && un.CaptureFlag != null) {
					return un;
                }
			}
			return null;
		}

        /// <summary>
        /// Disables Shadow one second after a restore.
        /// </summary>
        private IEnumerator WaitAndOffShadow() {
            yield return new WaitForSeconds(1f);

            Shadow.Instance.enabled = false;
        }

    }//end class
}//end namespace
