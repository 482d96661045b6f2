/*
 * Tracks a battle mission's objectives against the live scene, decides when the mission is won or
 * lost, and then pays out money and shows the result screen. Start restores any saved status and
 * builds each objective's unit and building lists from the inspector arrays. It then spawns marker
 * effects on objective points and subscribes CheckMissionStatus to every unit's EndMove and
 * EndShoot events. Each call reads the Status property, which evaluates either the single
 * objective at currentObjectiveId or every unfinished objective, writes the result onto each
 * objective, and caches a final win or loss in lastStatus. The class also keeps the map's
 * interactive tiles and fires them when a unit enters their cell.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Linq;


namespace melritec.unity.cosmo
{
    public class Mission : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it points at the last Mission that awoke.
        /// </summary>
        [NonSerialized]
        public static Mission Instance;

        /// <summary>
        /// Indexed by the integer value of MissionsInfo.CurMissionDifficulty in CalcMissionMoney,
        /// so it needs one entry per difficulty in use; with these defaults, difficulty value 1
        /// pays 400.
        /// </summary>
        public int[] winMoney = { 350, 400, 500 };

        /// <summary>
        /// Added on top of the difficulty payout when firstWin is set, e.g. 400 + 300 = 700.
        /// </summary>
        public int winMoneyBonus = 300;

        public int moneyForKilledEnemy = 50;
        public int Id;
        public string missionName;
        public string description;
        public int basicBonusCost;
        public int AdditionalBonusCost;

        /// <summary>
        /// In that mode, only missionObjectives[currentObjectiveId] is evaluated, and the index
        /// moves forward on each success; the mission is won once it passes the last objective.
        /// </summary>
        public bool checkSequentially = false; // if true - mission objectives will checked sequentually - from first to last

        public MissionObjective[] missionObjectives;

        /// <summary>
        /// Zero turns off the round checks. Success cases compare with RoundId &gt; roundsLimit and
        /// most failure cases with RoundId &gt;= roundsLimit, so with a limit of 10 a KillAll
        /// objective fails at round 10 while survive objectives succeed at round 11.
        /// </summary>
        public int roundsLimit = 0;

        public GameObject ResultScreenPrefab;

        public bool achiveScreen = false;

        /// <summary>
        /// Set in CheckMissionStatus from the mission indices before LastWinMissionIndex is
        /// overwritten, and read by CalcMissionMoney.
        /// </summary>
        [NonSerialized]
        public bool firstWin; // the mission won was not won before (the first-win bonus)

        public int CutMoveRadius;

        public ToolTip[] ToolTips;

        /// <summary>
        /// Once this holds MissionFailed or MissionSucceded, Status returns it directly, so
        /// objectives are no longer evaluated and markers are no longer touched.
        /// </summary>
        private MissionStatus lastStatus = MissionStatus.MissionInProgress;

        /// <summary>
        /// Set to true in IsMissionObjectiveFailed when an enemy transport stands on a Caravan or
        /// DontLetReachPoint point; nothing in this class clears it.
        /// </summary>
        private bool m_lostOnCaravan;
        public bool LostCaravanOn { get { return m_lostOnCaravan; } }

		private int m_BoughtBonusCount = 1;

		public int BoughtBonusCount
		{
			get { return m_BoughtBonusCount; }
			set { m_BoughtBonusCount = value; }
		}

        /// <summary>
        /// Awake runs before Start on the objects of a freshly loaded scene, so Instance is already
        /// set when their Start methods run.
        /// </summary>
        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// FillArrays must run before any status check, because the Save*, KillUnit and
        /// DestroyBuilding checks read the units and buildings lists it builds. Handlers are wired
        /// only after that, since they call CheckMissionStatus.
        /// </summary>
        private void Start()
        {
            Log.message("Mission.Start name={0}", Application.loadedLevelName);

            if (GameSettings.Instance.IsSavedGameState)
            {
                GameSettings.Instance.RestoreMissionStatus();
            }
            FillArrays();
            SetUpMissionEffects();
            SetUpStatusCheckHandlers();
            StatisticsManager.MissionStart();
			StatisticsManager.StartTurn(Faction.User);
        }

        /// <summary>
        /// A unit whose EndMove already has any subscriber counts as wired and gets nothing.
        /// EndShoot is not checked on its own, so it follows EndMove's state.
        /// </summary>
        public void SetUpStatusCheckHandlers()
        {
            foreach (FactionManager fm in SceneManager.Instance.factions)
            {
                foreach (Unit unit in fm.Units)
                {
                    if (unit.EndMove == null)
                    {
                        unit.EndMove += new BaseUnit.EndTaskEventHandler(CheckMissionStatus);
                        unit.EndShoot += new BaseUnit.EndTaskEventHandler(CheckMissionStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the loop version, applied to one unit, so it can wire a unit that was not
        /// in the faction lists when Start ran.
        /// </summary>
        public void SetUpStatusCheckHandlers(Unit unit)
        {
            if (unit.EndMove != null) return; // events already have handlers
            unit.EndMove += new BaseUnit.EndTaskEventHandler(CheckMissionStatus);
            unit.EndShoot += new BaseUnit.EndTaskEventHandler(CheckMissionStatus);
        }

        /// <summary>
        /// Returns true only while the mission is in progress. Reading Status here can advance
        /// objectives and destroy markers. On either final outcome, the saved game state is deleted
        /// and statistics are closed before any screen appears.
        /// </summary>
        public bool CheckMissionStatus(object sender = null)
        {
            // An existing result screen means the outcome was already handled, so repeated unit
            // events do nothing.
            if (ResultScreen.Instance != null) return false;
            switch (Status)
            {
                case MissionStatus.MissionFailed:
                    {
                        GameSettings.Instance.DeleteCurrentGameState();
						StatisticsManager.MissionEnd();
                        ShowResultScreen();
                        TurnOffAI();
                        return false;
                    }
                case MissionStatus.MissionSucceded:
                    {
                        GameSettings.Instance.DeleteCurrentGameState();
						StatisticsManager.MissionEnd();
                        // The saved state keeps the higher of the old and new enum values, so
                        // replaying a mission with a worse result does not lower its stored state.
                        MissionState prevState = GameSettings.Instance.GetMissionState(MissionsInfo.CurMission.sceneName);
                        MissionState curState = MissionsInfo.GetCurMissionWinState();
                        GameSettings.Instance.SetMissionState(MissionsInfo.CurMission.sceneName, curState > prevState ? curState : prevState);

                        // Example: LastWinMissionIndex 2 and CurMissionIndex 3 gives true;
                        // replaying mission 2 later gives false. The index is then moved to the
                        // current mission.
                        firstWin = MissionsInfo.LastWinMissionIndex < MissionsInfo.CurMissionIndex;
                        MissionsInfo.LastWinMissionIndex = MissionsInfo.CurMissionIndex;
                        // The state of the missionsInfo entry at CurMissionIndex decides below
                        // whether the caravan and save achievements are granted; they are skipped
                        // while it is Locked.
                        MissionInfo nextMission = MissionsInfo.missionsInfo[MissionsInfo.CurMissionIndex];
                        MissionState nextState = GameSettings.Instance.GetMissionState(nextMission.sceneName);

                        if (achivements.Achivement.Instance != null)
                        {

                            // This runs after firstWin is set, so the reported money includes the
                            // first-win bonus.
                            achivements.Achivement.Instance.earnedMoney = CalcMissionMoney();
                            if (MissionsInfo.CurMissionDifficulty == MissionDifficulty.Hard) achivements.Achivement.Instance.completeMissions = 1;

                            if (nextState != MissionState.Locked)
                            {
                                // The caravan flag is set once if any objective is a Caravan. The
                                // Survive loop has no break, but it writes the same value each
                                // time.
                                foreach (MissionObjective i in missionObjectives) if (i.missionObjectiveType == MissionObjectiveTypes.Caravan) { achivements.Achivement.Instance.caravan = 1; break; }
                                foreach (MissionObjective i in missionObjectives) if (i.missionObjectiveType == MissionObjectiveTypes.Survive) { achivements.Achivement.Instance.save = 1; }
                            }
                            // Requires zero user units lost over the whole mission, as counted by
                            // StatisticsManager, and Hard difficulty.
                            if (StatisticsManager.FactionData[(int)Faction.User].UnitsLost == 0 && MissionsInfo.CurMissionDifficulty == MissionDifficulty.Hard) achivements.Achivement.Instance.completeMissionsWithoutLost = 1;

                            // With pending achievements, only achiveScreen is set and the result
                            // screen is not created here.
                            if (achivements.Achivement.Instance.achivStack.Count == 0)
                            {
                                ShowResultScreen();
                            }
                            else
                                achiveScreen = true;
                        }
                        else
                            ShowResultScreen();

                        return false;
                    }
                // Any status other than the two final ones counts as in progress.
                case MissionStatus.MissionInProgress: default: return true;
            }
        }

        /// <summary>
        /// Clears the unit selection and creates the screen inactive under the GUI camera with a
        /// fixed local pose. A coroutine then activates it one second later.
        /// </summary>
        public void ShowResultScreen()
        {
            UIController.Instance.UnSelectUnit();
            Vector3 pos = new Vector3(0, 0, 0);
            GameObject resultScreen = (GameObject)MonoBehaviour.Instantiate(ResultScreenPrefab, pos, Quaternion.Euler(0, 0, 0));
            resultScreen.SetActive(false);
            resultScreen.transform.parent = UIMenuButtons.Instance.GUICamera.transform;
            resultScreen.transform.localPosition = new Vector3(5.77198f, -1.043085f, 6.448337f);
            resultScreen.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            // даем время отоиграть эффектам IsAllDestroyed_OR_Death_OR_Fail
            StartCoroutine(ActivateResultScreen(1.0f, resultScreen));
        }

        //ResultScreen turn on
        private IEnumerator ActivateResultScreen(float time, GameObject resultScreen)
        {
            yield return new WaitForSeconds(time);
            // The check uses the static ResultScreen.Instance, but the money is written to the
            // component on the object created in ShowResultScreen. Money is only set when Status
            // is already the cached success.
            if (ResultScreen.Instance != null)
            {
                TurnOffAI();
                ResultScreen.Instance.gameObject.SetActive(true);
                // Map movement input is blocked while the result screen is up.
                InputManager.Instance.EnableMovingInput = false;
                if (Status == MissionStatus.MissionSucceded)
                {
                    resultScreen.GetComponent<ResultScreen>().moneyGained = CalcMissionMoney();

                }
            }

        }

        /// <summary>
        /// Requires an AIManager on this GameObject. Only faction index 1 has its unit components
        /// disabled; other factions are left running.
        /// </summary>
        public void TurnOffAI()
        {
            this.gameObject.GetComponent<AIManager>().enabled = false;
            for (int i = 0; i < SceneManager.Instance.factions[1].Units.Count; i++)
            {
                SceneManager.Instance.factions[1].Units[i].enabled = false;
            }
        }
        /// <summary>
        /// Mirror of TurnOffAI for the same AIManager and faction index 1.
        /// </summary>
        public void TurnOnAI()
        {
            this.gameObject.GetComponent<AIManager>().enabled = true;
            for (int i = 0; i < SceneManager.Instance.factions[1].Units.Count; i++)
            {
                SceneManager.Instance.factions[1].Units[i].enabled = true;
            }
        }
        public bool GetAIEnable()
        {
            return this.gameObject.GetComponent<AIManager>().enabled;
        }
        /// <summary>
        /// Falls back to 350 only when winMoney is empty. Example: difficulty value 2 on a first
        /// win gives 500 + 300 = 800.
        /// </summary>
        public int CalcMissionMoney()
        {
            int currentCoins;
            if (winMoney.Length > 0)
                currentCoins = winMoney[((int)MissionsInfo.CurMissionDifficulty)];
            else
                currentCoins = 350;
            if (firstWin)
                currentCoins = currentCoins + winMoneyBonus;

            return currentCoins;
        }

        /// <summary>
        /// Only objectives whose markers are null or empty get new ones, so this can run again
        /// after a sequential objective advances without duplicating markers on the objectives that
        /// are always included.
        /// </summary>
        private void SetUpMissionEffects()
        {
            Array.ForEach(CurrentObjectives, (mo) =>
                {
                    if (mo.effectMarkers != null && mo.effectMarkers.Count > 0) return;

                    mo.effectMarkers = new List<GameObject>();

                    switch (mo.missionObjectiveType)
                    {
                        case MissionObjectiveTypes.ReachPoint:
                        case MissionObjectiveTypes.CaptureFlag:
                        case MissionObjectiveTypes.CaptureCube:
                            Array.ForEach(mo.points, (point) =>
                                {
                                    GameObject effect = UnityEngine.Object.Instantiate(PrefabsLibrary.Instance.fxDestination, point.transform.position, Quaternion.identity) as GameObject;
                                    // Capture markers start hidden, and the capture success check
                                    // requires every marker of the objective to be active.
                                    if (mo.missionObjectiveType == MissionObjectiveTypes.CaptureFlag || mo.missionObjectiveType == MissionObjectiveTypes.CaptureCube) effect.SetActive(false);
                                    mo.effectMarkers.Add(effect);
                                }
                                );
                            break;
                        // Points that enemies must not reach get the enemy-destination effect, and
                        // these markers are never hidden.
                        case MissionObjectiveTypes.DontLetReachPoint:
                        case MissionObjectiveTypes.Caravan:
                            Array.ForEach(mo.points, (point) =>
                                mo.effectMarkers.Add(UnityEngine.Object.Instantiate(PrefabsLibrary.Instance.fxEnemyDestination, point.transform.position, Quaternion.identity) as GameObject)
                            );
                            break;
                    }
                }
            );
        }

        /// <summary>
        /// Turns the inspector arrays into runtime lists. Null unit instances are skipped, and
        /// objects without a BaseBuilding are logged and skipped. When an array is empty, its list
        /// is not assigned here, and if it stays null the Save* checks fall back to the whole list
        /// of faction 0.
        /// </summary>
        public void FillArrays()
        {
            foreach (MissionObjective mo in missionObjectives)
            {
                if (mo != null && mo.unitsRespawn.Length > 0)
                {
                    mo.units = new List<Unit>();
                    for (int i = 0; i < mo.unitsRespawn.Length; i++)
                    {
                        Unit unit = mo.unitsRespawn[i].UnitInstance;
                        if (unit != null) 
							mo.units.Add(unit);
                    }
                }
                if (mo != null && mo.buildingsObjects.Length > 0)
                {
                    mo.buildings = new List<BaseBuilding>();
                    for (int i = 0; i < mo.buildingsObjects.Length; i++)
                    {
                        BaseBuilding building = mo.buildingsObjects[i].GetComponent<BaseBuilding>();
                        if (building != null) 
							mo.buildings.Add(building);
                        else
                            Log.error(String.Format("Mission: {0} Objective: {1} - building set incorrectly", missionName, i));
                    }
                }
            }
        }

        /// <summary>
        /// Scans every faction index from Faction.AI up to, but not including, Faction.Max, and
        /// returns false on the first one with living units.
        /// </summary>
        private bool IsAllEnemiesDead
        {
            get
            {
                for (int i = (int)Faction.AI; i < (int)Faction.Max; i++)
                {
                    if (SceneManager.Instance.factions[i].AliveUnitsCount > 0) return false;
                }
                return true;
            }
        }

        private bool IsAllEnemyBuildingsDestroyed
        {
            get
            {
                for (int i = (int)Faction.AI; i < (int)Faction.Max; i++)
                {
                    if (SceneManager.Instance.factions[i].AliveBuildingsCount > 0) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True as soon as any enemy faction in the same index range reports a unit with ammo.
        /// </summary>
        private bool IsEnemiesGotAmmo
        {
            get
            {
                for (int i = (int)Faction.AI; i < (int)Faction.Max; i++)
                {
                    if (SceneManager.Instance.factions[i].IsAnybodyGotAmmo) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Matches by grid cell: each point's world position is converted to a cell index and
        /// compared with the unit's MapPosition, across the points of all CurrentObjectives.
        /// </summary>
        public bool IsAnyFactionUnitAtPoint(Faction faction)
        {
            return SceneManager.Instance.factions[(int)faction]
                .Units
                .Exists((unit) =>
                {
                    foreach (MissionObjective mo in CurrentObjectives)
                    {
                        foreach (GameObject point in mo.points)
                        {
                            if (unit.MapPosition == MapManager.Instance.GetCellIndexByPosition(point.transform.position))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                });
        }


        /// <summary>
        /// Returns false when either the unit list or the point array is empty.
        /// </summary>
        public static bool IsAnyUnitsAtPoint(List<Unit> units, GameObject[] points)
        {
            return units.Exists((unit) =>
            {
                return Array.Exists(points, (point) =>
                {
                    return MapManager.Instance.GetCellIndexByPosition(point.transform.position) == unit.MapPosition;
                });
            });
        }

        /// <summary>
        /// Starts from whether the user faction has any living unit, then ANDs in the conditions
        /// for the objective's type. A type with no case here succeeds whenever the user has units
        /// alive.
        /// </summary>
        public bool IsMissionObjectiveSucceeded(MissionObjective currentObjective)
        {
            bool isSucceeded = SceneManager.Instance.factions[(int)Faction.User].AliveUnitsCount > 0;

            if (checkSequentially && currentObjectiveId >= missionObjectives.Length) return isSucceeded;
            switch (currentObjective.missionObjectiveType)
            {
                case MissionObjectiveTypes.SaveAllUnits:
                    {
                        // Without a round limit, the survive-style goal is met when enemies are
                        // all dead or none of them has ammo left.
                        if (roundsLimit > 0)
                            isSucceeded &= SceneManager.Instance.RoundId > roundsLimit;
                        else
                            isSucceeded &= IsAllEnemiesDead || !IsEnemiesGotAmmo;

                        // A null units list means the objective covers every unit of faction 0.
                        isSucceeded &= BaseUnit.IsAllUnitsAlive<Unit>(currentObjective.units == null ? SceneManager.Instance.factions[0].Units : currentObjective.units);
                    }
                    break;
                case MissionObjectiveTypes.SaveAtLeastOneUnit:
                    {
                        if (roundsLimit > 0)
                            isSucceeded &= SceneManager.Instance.RoundId > roundsLimit;
                        else
                            isSucceeded &= IsAllEnemiesDead || !IsEnemiesGotAmmo;

                        isSucceeded &= BaseUnit.IsAnyUnitsAlive<Unit>(currentObjective.units == null ? SceneManager.Instance.factions[0].Units : currentObjective.units);
                    }
                    break;
                case MissionObjectiveTypes.KillAll:
                    {
                        isSucceeded &= IsAllEnemiesDead;
                        // A respawn point whose startingFrom is at or after the current round
                        // blocks success; e.g. startingFrom 5 blocks KillAll through round 5.
                        foreach (RespawnPoint rp in SceneManager.Instance.RespawnPoints)
                        {
                            if (rp.startingFrom >= SceneManager.Instance.RoundId)
                            {
                                isSucceeded = false;
                                break;
                            }
                        }
                    }
                    break;
                case MissionObjectiveTypes.KillUnit:
                    {
                        // Every listed unit must be dead; an empty list leaves only the base
                        // condition.
                        foreach (Unit unit in currentObjective.units)
                        {
                            isSucceeded &= unit.IsDead;
                        }
                        // waiting for even more enemy's units could be deadly for player
                    }
                    break;
                case MissionObjectiveTypes.Survive:
                    {
                        if (roundsLimit > 0)
                            isSucceeded &= SceneManager.Instance.RoundId > roundsLimit;
                        else
                            isSucceeded &= IsAllEnemiesDead;
                    }
                    break;
                // Only the first user unit found on any objective point is judged: every marker
                // must be active and that unit must hold a CaptureFlag. With no user unit on a
                // point, the objective is not met.
                case MissionObjectiveTypes.CaptureFlag:
                case MissionObjectiveTypes.CaptureCube:
                    {
                        bool isUnitCapturingTheFlag = false;
                        foreach (Unit unit in SceneManager.Instance.factions[(int)Faction.User].Units)
                        {
                            foreach (GameObject point in currentObjective.points)
                            {
                                if (unit.MapPosition == MapManager.Instance.GetCellIndexByPosition(point.transform.position))
                                {
                                    if (currentObjective.effectMarkers != null)
                                        for (int ei = 0; ei < currentObjective.effectMarkers.Count; ei++)
                                        {
                                            isSucceeded &= currentObjective.effectMarkers[ei].activeSelf;
                                        }
                                    isSucceeded &= unit.CaptureFlag != null;
                                    isUnitCapturingTheFlag = true;
                                    break;
                                }
                            }
                            if (isUnitCapturingTheFlag) break;
                        }
                        if (!isUnitCapturingTheFlag)
                        {
                            isSucceeded = false;
                        }
                    }
                    break;
                case MissionObjectiveTypes.ReachPoint:
                    {
                        // The listed units are used if there are any, otherwise any unit of
                        // faction 0. In both cases every marker must also be active.
                        if (currentObjective.units != null && currentObjective.units.Count > 0)
                        {
                            isSucceeded &= IsAnyUnitsAtPoint(currentObjective.units, currentObjective.points);
                            if (currentObjective.effectMarkers != null)
                                for (int ei = 0; ei < currentObjective.effectMarkers.Count; ei++)
                                {
                                    isSucceeded &= currentObjective.effectMarkers[ei].activeSelf;
                                }
                        }
                        else // will accept any unit coming
                        {
                            isSucceeded &= IsAnyUnitsAtPoint(SceneManager.Instance.factions[0].Units, currentObjective.points);
                            if (currentObjective.effectMarkers != null)
                                for (int ei = 0; ei < currentObjective.effectMarkers.Count; ei++)
                                {
                                    isSucceeded &= currentObjective.effectMarkers[ei].activeSelf;
                                }
                        }
                    }
                    break;
                case MissionObjectiveTypes.Caravan:
                    {
                        // While inside the round window (no limit, or RoundId not above it), any
                        // living faction 1 transport blocks success. With a limit, the objective
                        // succeeds once that round passes.
                        if ((roundsLimit <= 0 || SceneManager.Instance.RoundId <= roundsLimit) && BaseUnit.IsAnyTransportAlive<Unit>(SceneManager.Instance.factions[1].Units)) isSucceeded = false;

                    }
                    break;
                case MissionObjectiveTypes.DontLetReachPoint:
                    {
                        // A null units list counts as still alive, so in that case success only
                        // comes after the round limit.
                        if ((roundsLimit <= 0 || SceneManager.Instance.RoundId <= roundsLimit) && (currentObjective.units == null || BaseUnit.IsAnyUnitsAlive<Unit>(currentObjective.units)))
                            isSucceeded = false;
                    }
                    break;
                case MissionObjectiveTypes.DestroyBuilding:
                    {
                        // Each entry of the buildings list is read as a Building; all of them must
                        // be dead.
                        foreach (Building building in currentObjective.buildings)
                        {
                            isSucceeded &= building.IsDead;
                        }
                    }
                    break;
                // Same timing rule as the unit save cases; at least one covered building must
                // still stand.
                case MissionObjectiveTypes.SaveAtLeastOneBuilding:
                    {
                        if (roundsLimit > 0)
                            isSucceeded &= SceneManager.Instance.RoundId > roundsLimit;
                        else
                            isSucceeded &= IsAllEnemiesDead || !IsEnemiesGotAmmo;

                        isSucceeded &= BaseBuilding.IsAnyBuildingsAlive(currentObjective.buildings == null ? SceneManager.Instance.factions[0].Buildings : currentObjective.buildings);
                    }
                    break;
                // Same timing rule; every covered building must still stand.
                case MissionObjectiveTypes.SaveAllBuildings:
                    {
                        if (roundsLimit > 0)
                            isSucceeded &= SceneManager.Instance.RoundId > roundsLimit;
                        else
                            isSucceeded &= IsAllEnemiesDead || !IsEnemiesGotAmmo;

                        isSucceeded &= BaseBuilding.IsAllBuildingsAlive(currentObjective.buildings == null ? SceneManager.Instance.factions[0].Buildings : currentObjective.buildings);
                    }
                    break;
            }
            return isSucceeded;

        }
        /// <summary>
        /// Mission-wide losses come first and apply to every objective type: the user faction has
        /// no living units, or any of its MustSurviveUnits is dead.
        /// </summary>
        public bool IsMissionObjectiveFailed(MissionObjective currentObjective)
        {
            if (checkSequentially && currentObjectiveId >= missionObjectives.Length
                || (SceneManager.Instance.factions[0].AliveUnitsCount == 0 ||
                        (SceneManager.Instance.factions[0].MustSurviveUnits.Count > 0
                        && SceneManager.Instance.factions[0].MustSurviveUnits.Exists((unit) => { return unit.IsDead; }))))
                return true;

            bool isFailed = false;
            switch (currentObjective.missionObjectiveType)
            {
                case MissionObjectiveTypes.SaveAllUnits:
                    {
                        isFailed |= !BaseUnit.IsAllUnitsAlive<Unit>(currentObjective.units == null ? SceneManager.Instance.factions[0].Units : currentObjective.units);
                    }
                    break;
                case MissionObjectiveTypes.SaveAtLeastOneUnit:
                    {
                        isFailed |= !BaseUnit.IsAnyUnitsAlive<Unit>(currentObjective.units == null ? SceneManager.Instance.factions[0].Units : currentObjective.units);
                    }
                    break;
                case MissionObjectiveTypes.KillAll:
                    {
                        // Also fails at any round when the user faction has no ammo left while
                        // enemies remain.
                        if (roundsLimit > 0)
                            isFailed |= SceneManager.Instance.RoundId >= roundsLimit && !IsAllEnemiesDead;
                        isFailed |= !SceneManager.Instance.factions[(int)Faction.User].IsAnybodyGotAmmo && !IsAllEnemiesDead;
                    }
                    break;
                case MissionObjectiveTypes.KillUnit:
                    {
                        // Fails only with a round limit: from that round on, if a listed unit is
                        // still alive or the user faction has run out of ammo.
                        if (roundsLimit > 0) isFailed |= SceneManager.Instance.RoundId >= roundsLimit && ((currentObjective.units != null && BaseUnit.IsAnyUnitsAlive<Unit>(currentObjective.units)) || !SceneManager.Instance.factions[(int)Faction.User].IsAnybodyGotAmmo);
                    }
                    break;
                case MissionObjectiveTypes.ReachPoint:
                case MissionObjectiveTypes.CaptureFlag:
                case MissionObjectiveTypes.CaptureCube:
                    {
                        // Any nonzero limit applies, negative values included. From that round on,
                        // the objective fails when none of the relevant units stands on a point,
                        // whether or not a flag was taken.
                        if (roundsLimit != 0)
                        {
                            if (currentObjective.units != null && currentObjective.units.Count > 0)
                                isFailed |= SceneManager.Instance.RoundId >= roundsLimit && !IsAnyUnitsAtPoint(currentObjective.units, currentObjective.points);
                            else
                                isFailed |= SceneManager.Instance.RoundId >= roundsLimit && !IsAnyUnitsAtPoint(SceneManager.Instance.factions[0].Units, currentObjective.points);
                        }
                    }
                    break;
                case MissionObjectiveTypes.Caravan:
                case MissionObjectiveTypes.DontLetReachPoint:
                    {
                        // Any faction 1 unit of type Transport standing on an objective point
                        // fails the objective at once and records the caravan loss.
                        if (currentObjective.points != null)
                        {
                            bool isBreak = false;
                            foreach (GameObject point in currentObjective.points)
                            {
                                foreach (Unit unit in SceneManager.Instance.factions[1].Units)
                                {
                                    if (unit.unitType == UnitClassType.Transport && unit.MapPosition == MapManager.Instance.GetCellIndexByPosition(point.transform.position))
                                    {
                                        m_lostOnCaravan = true;
                                        isFailed = true;
                                        isBreak = true;
                                        break;
                                    }
                                    if (isBreak) break;
                                }
                            }
                        }
                    }
                    break;
                case MissionObjectiveTypes.DestroyBuilding:
                    {
                        // Fails only with a round limit: from that round on, if a listed building
                        // still stands or the user faction has no ammo.
                        if (roundsLimit > 0) isFailed |= SceneManager.Instance.RoundId >= roundsLimit && ((currentObjective.buildings != null && BaseBuilding.IsAnyBuildingsAlive(currentObjective.buildings)) || !SceneManager.Instance.factions[(int)Faction.User].IsAnybodyGotAmmo);
                    }
                    break;
                case MissionObjectiveTypes.SaveAllBuildings:
                    {
                        isFailed |= !BaseBuilding.IsAllBuildingsAlive(currentObjective.buildings == null ? SceneManager.Instance.factions[0].Buildings : currentObjective.buildings);
                    }
                    break;
                case MissionObjectiveTypes.SaveAtLeastOneBuilding:
                    {
                        isFailed |= !BaseBuilding.IsAnyBuildingsAlive(currentObjective.buildings == null ? SceneManager.Instance.factions[0].Buildings : currentObjective.buildings);
                    }
                    break;
            }
            return isFailed;
        }

        /// <summary>
        /// Failure is tested before success, so a state that meets both counts as failed. The
        /// result is also written to currentObjective.status, which Status and CurrentObjectives
        /// filter on.
        /// </summary>
        private MissionObjectiveStatus CheckMissionObjective(MissionObjective currentObjective)
        {
            if (IsMissionObjectiveFailed(currentObjective))
            {
                return (currentObjective.status = MissionObjectiveStatus.Failed);
            }
            else if (IsMissionObjectiveSucceeded(currentObjective))
            {
                // The increment stops at missionObjectives.Length; reaching it is how sequential
                // mode knows the last objective is done.
                if (checkSequentially && currentObjectiveId < missionObjectives.Length) currentObjectiveId++;
                return (currentObjective.status = MissionObjectiveStatus.Succeeded);
            }

            return (currentObjective.status = MissionObjectiveStatus.InProgress);
        }

        /// <summary>
        /// Reading this property has side effects until the outcome is final: it updates objective
        /// statuses, may advance currentObjectiveId, and creates or destroys markers.
        /// </summary>
        public MissionStatus Status
        {
            get
            {
                if (lastStatus == MissionStatus.MissionFailed || lastStatus == MissionStatus.MissionSucceded)
                {
                    return lastStatus;
                }

                if (checkSequentially)
                {
                    switch (CheckMissionObjective(missionObjectives[currentObjectiveId]))
                    {
                        case MissionObjectiveStatus.Failed:
                            {
                                return (lastStatus = MissionStatus.MissionFailed);
                            }

                        // CheckMissionObjective has already advanced the index, so the objective
                        // that just succeeded is at currentObjectiveId - 1.
                        case MissionObjectiveStatus.Succeeded:
                            {
                                // deleting effect markers
                                if (missionObjectives[currentObjectiveId - 1].effectMarkers != null)
                                    missionObjectives[currentObjectiveId - 1].effectMarkers.ForEach((effect) =>
                                    {
                                        DestroyObject(effect);
                                        missionObjectives[currentObjectiveId - 1].effectMarkers = null;
                                    });
                                if (currentObjectiveId >= missionObjectives.Length)
                                    return (lastStatus = MissionStatus.MissionSucceded);
                                // Creates markers for the newly current objective; objectives that
                                // already have markers are skipped.
                                SetUpMissionEffects();

                                return (lastStatus = MissionStatus.MissionInProgress);
                            }
                        case MissionObjectiveStatus.InProgress:
                            {
                                return (lastStatus = MissionStatus.MissionInProgress);
                            }
                    }

                }
                else
                {
                    // Objectives that already succeeded stay out of later passes, so their success
                    // is permanent. Example: three objectives, one already succeeded, so only two
                    // are checked here.
                    MissionObjective[] missionsObjectivesForCheck = Array.FindAll<MissionObjective>(missionObjectives, (mo) => { return mo.status != MissionObjectiveStatus.Succeeded; });
                    bool newStatusForRecalc = false;
                    foreach (MissionObjective mo in missionsObjectivesForCheck)
                    {
                        // The first failure ends the mission at once, and objectives after it are
                        // not evaluated in this pass.
                        switch (CheckMissionObjective(mo))
                        {
                            case MissionObjectiveStatus.InProgress: continue;
                            case MissionObjectiveStatus.Failed: return (lastStatus = MissionStatus.MissionFailed);
                            case MissionObjectiveStatus.Succeeded: break;

                        }

                        // deleting effect markers
                        if (mo.effectMarkers != null)
                        {
                            mo.effectMarkers.ForEach((effect) => { DestroyObject(effect); });
                            mo.effectMarkers = null;
                        }

                        newStatusForRecalc = true;
                    }
                    if (newStatusForRecalc) // may be success is undefined, and we need to recalc 
                    {
                        // Reads the statuses just written by CheckMissionObjective; success needs
                        // every objective in this pass's snapshot to have succeeded.
                        if (!Array.Exists<MissionObjective>(missionsObjectivesForCheck, (mo) => { return mo.status != MissionObjectiveStatus.Succeeded; }))
                            return (lastStatus = MissionStatus.MissionSucceded);
                    }
                }

                return (lastStatus = MissionStatus.MissionInProgress);
            }
        }

        /// <summary>
        /// Tiles that can still fire, kept unique by AddActiveTile. Used tiles move to
        /// m_UsedActiveTiles after their action runs.
        /// </summary>
        List<BaseActiveTile> m_ActiveTiles = new List<BaseActiveTile>();
        List<BaseActiveTile> m_UsedActiveTiles = new List<BaseActiveTile>();
        public List<BaseActiveTile> UsedActiveTiles { get { return m_UsedActiveTiles; } }
        public void AddActiveTile(BaseActiveTile tile)
        {
            if (m_ActiveTiles.Contains(tile)) return;
            m_ActiveTiles.Add(tile);
        }
        public void RemoveActiveTile(BaseActiveTile tile)
        {
            m_ActiveTiles.Remove(tile);
        }
        /// <summary>
        /// The index only moves forward when nothing is removed, because RemoveAt shifts the next
        /// tile into slot i. With [A(type), B(type), C], both A and B are removed and C stays.
        /// </summary>
        public void DeleteSameTypeActiveButtons(ActiveButton.ActiveTileType type)
        {
            ActiveButton button = null;

            int i = 0;
            while (i < m_ActiveTiles.Count)
            {
                button = m_ActiveTiles[i] as ActiveButton;
                if (button != null && button.tileType == type)
                {
                    m_ActiveTiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        /// <summary>
        /// Linear scan that returns the first registered tile on the cell, or null if there is
        /// none.
        /// </summary>
        public BaseActiveTile GetActiveTileInCell(Point cell)
        {
            foreach (BaseActiveTile tile in m_ActiveTiles)
            {
                if (tile.MapPosition == cell)
                    return tile;
            }
            return null;
        }

        /// <summary>
        /// A teleport tile has its teleports switched on during the first pass and off otherwise,
        /// and it only moves user units outside the first pass. It stays registered. Any other tile
        /// acts only for user units and then moves to the used list, so it fires once.
        /// </summary>
        public void ActivateTileInCell(Point cell, BaseUnit unit, bool isFirstPass = false)
        {
            BaseActiveTile tile = GetActiveTileInCell(cell);
            BaseActiveTile usedTile = null;
            if (tile != null)
            {
                TeleportationManager teleport = tile.GetComponent<TeleportationManager>();
                if (teleport != null)
                {
                    if (isFirstPass)
                        teleport.TurnTeleports(true);
                    else
                        teleport.TurnTeleports(false);

                    if (unit.factionId == Faction.User && !isFirstPass)
                    {
                        teleport.Teleportation(unit);
                    }
                }
                else
                    if (unit.factionId == Faction.User)
                    {
                        tile.DoAction(unit);
                        usedTile = tile;
                    }
            }
            if (usedTile != null)
            {
                m_UsedActiveTiles.Add(usedTile);
                RemoveActiveTile(usedTile);
            }
        }

        /// <summary>
        /// In sequential mode this returns every DestroyBuilding objective plus the current one.
        /// Otherwise it returns every objective that has not yet succeeded. SetUpMissionEffects and
        /// IsAnyFactionUnitAtPoint use this set.
        /// </summary>
        public MissionObjective[] CurrentObjectives
        {
            get
            {
                if (checkSequentially)
                {
                    List<MissionObjective> checkedObjectives = new List<MissionObjective>(Array.FindAll<MissionObjective>(missionObjectives, (mo) => { return mo.missionObjectiveType == MissionObjectiveTypes.DestroyBuilding; }));
                    checkedObjectives.Add(missionObjectives[currentObjectiveId]);

                    return checkedObjectives.ToArray();
                }

                return Array.FindAll<MissionObjective>(missionObjectives, (mo) => { return mo.status != MissionObjectiveStatus.Succeeded; });
            }
        }
        /// <summary>
        /// Indexes by currentObjectiveId whether or not checkSequentially is set.
        /// </summary>
        public MissionObjective CurrentObjective { get { return missionObjectives[currentObjectiveId]; } }

        /// <summary>
        /// Starts at 0 and only increases, in CheckMissionObjective in sequential mode, up to
        /// missionObjectives.Length.
        /// </summary>
        private int currentObjectiveId;
    }
}
