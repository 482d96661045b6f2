/*
 * Keeps the player's persistent progress (money, unit upgrade levels, mission results, star total,
 * audio volumes, tutorial flags) and one saved battle snapshot, all stored in Unity PlayerPrefs.
 * Awake loads everything into fields once and registers the component as a scene-surviving
 * singleton. The mutating methods write each change to PlayerPrefs straight away.
 * SaveCurrentGameState reads the live mission, factions, respawns, statistics, bonuses, buttons
 * and flag into the sv* fields and serializes them under indexed keys. The nested structs turn
 * each record into a delimited string and parse it back. DeleteCurrentGameState uses the current
 * sv* array lengths to find which indexed keys to remove.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using melritec.unity.NGUI.Interaction;

namespace melritec.unity.cosmo {
	/// <summary>
	/// Access goes through the static Instance set in Awake, so other code must not use it before
	/// this component has woken.
	/// </summary>
	public class GameSettings : MonoBehaviour {
		private int money;
		private int stars;
		/// <summary>
		/// Upgrade level per unit class, indexed by the integer value of UnitClassType; Awake sizes
		/// it to 9 entries.
		/// </summary>
		private int[] unitsLevel;
		/// <summary>
		/// Mission scene name to its stored state; the enum's integer value also counts as that
		/// mission's stars.
		/// </summary>
		private Dictionary<string, MissionState> missions;
		/// <summary>
		/// Mission names in storage order: entry n-1 matches the keys "m{n}_name" and "m{n}_state",
		/// so positions must never shift.
		/// </summary>
		private List<string> missionNames;
		public static float effectVolume;
		public static float soundVolume;
		public static GameSettings Instance;
		public bool selectNextMission;
		public bool selectFirstMission;
		public bool selectBack;
		/// <summary>
		/// Set only by the presence of the "isGameSaved" key; it gates both DeleteCurrentGameState
		/// and RestoreMissionStatus.
		/// </summary>
		private bool savedGameState;
		private string svMissionName;
		private int svMissionDifficulty;
		private int svRoundId;
		private int[] svMissionStatus;
		private int svBonusCostMultiplayer;
		/// <summary>
		/// Saved battle arrays are indexed by faction first, then by unit or building;
		/// svPickedBonus adds a third index for each bonus the unit picked up.
		/// </summary>
		private GameSettings.UnitSaved[][] svUnits;
		private GameSettings.BuildingSaved[][] svBuildings;
		private GameSettings.RespawnSaved[] svRespawns;
		private GameSettings.BonusSaved[] svBonuses;
		private GameSettings.PickedBonusSaved[][][] svPickedBonus;
		private GameSettings.ActiveTileSaved[] svActiveTile;
		private GameSettings.FlagSaved svFlag;
		private string svStatistics;
		private string[] svStatisticsFactions;
		private int[] svChosenUnits;

		void Awake() {
			// Assigning Instance before any loading lets later Awake code and other objects reach
			// this component through the static field.
			Instance = this;
			DontDestroyOnLoad(this);
			
			effectVolume = PlayerPrefs.GetFloat("effectVolume");
			soundVolume = PlayerPrefs.GetFloat("soundVolume");
			// A stored volume of 0, like a missing key, is treated as unset, so a player can never
			// keep full silence; it comes back as 0.7 for effects and 0.5 for sound.
			if (effectVolume == 0)
				effectVolume = 0.7f;
			if (soundVolume == 0)
				soundVolume = 0.5f;
			UIButtonSound.volumeAll = effectVolume;
			
			money = PlayerPrefs.GetInt("money", 0);
			unitsLevel = new int[9];
			// levels and states are built only for the log message at the end of Awake.
			string levels = "{";
			for (int i = 0; i < unitsLevel.Length; ++i) {
				unitsLevel[i] = PlayerPrefs.GetInt("unit_ul_" + i, 0);
				levels += unitsLevel[i] + ",";
			}
			levels += "}";

			int count = PlayerPrefs.GetInt("missions_count", 0);
			// Capacity is at least 5 so that a first run with no stored missions still has room to
			// grow.
			missions = new Dictionary<string, MissionState>(Math.Max(5, count));
			missionNames = new List<string>(Math.Max(5, count));
			string states = "{";
			// Mission keys are numbered from 1, so "m1_name" is the first entry of missionNames.
			for (int i = 1; i <= count; ++i) {
				string name = PlayerPrefs.GetString("m" + i + "_name");
				MissionState state = (MissionState)PlayerPrefs.GetInt("m" + i + "_state", 0);
				// An empty name is still appended to missionNames to keep list positions in step
				// with key numbers, but it gets no dictionary entry.
				missionNames.Add(name);
				if (name != string.Empty)
					missions[name] = state;
				states += "{" + name + ":" + state + "},";
				// Stars add up every stored state, including one whose name is empty; states worth
				// 2 and 3 give 5 stars.
				stars += (int)state;
			}
			states += "}";
			
			//BATTLE SAVES
			savedGameState = PlayerPrefs.HasKey("isGameSaved");
			// Battle values are read whether or not a save exists; missing keys fall back to
			// defaults, such as round -1 and a bonus cost multiplier of 1.
			svMissionName = PlayerPrefs.GetString("svMission");
			svMissionDifficulty = PlayerPrefs.GetInt("svDifficulty", 0);
			svRoundId = PlayerPrefs.GetInt("svRound", -1);
			svMissionStatus = new int[PlayerPrefs.GetInt("svMSc", 0)];
			for (int i = 0; i < svMissionStatus.Length; i++) {
				svMissionStatus[i] = PlayerPrefs.GetInt("svMS" + i, 0);
			}
			svBonusCostMultiplayer = PlayerPrefs.GetInt("svBonusCost", 1);

			// The faction count sizes all three per-faction arrays, so units, picked bonuses and
			// buildings share faction indices.
			svUnits = new UnitSaved[PlayerPrefs.GetInt("svFc", 0)][];
			svPickedBonus = new PickedBonusSaved[svUnits.Length][][];
			svBuildings = new BuildingSaved[svUnits.Length][];

			for (int i = 0; i < svUnits.Length; i++) {
				svUnits[i] = new UnitSaved[PlayerPrefs.GetInt("svF" + i + "Uc", 0)];
                svPickedBonus[i] = new GameSettings.PickedBonusSaved[svUnits[i].Length][];
				for (int j = 0; j < svUnits[i].Length; j++) {
					svUnits[i][j] = new UnitSaved(PlayerPrefs.GetString("svF" + i + "U" + j));
                    // A unit saved with no picked bonuses has no "svPBc" key, so it loads as an
                    // empty array rather than null.
                    svPickedBonus[i][j] = new GameSettings.PickedBonusSaved[PlayerPrefs.GetInt("svPBc" + i + j, 0)];
                    for (int k = 0; k < svPickedBonus[i][j].Length; k++) {
                        svPickedBonus[i][j][k] = new GameSettings.PickedBonusSaved(PlayerPrefs.GetString("svPB" + i + j + k));
                    }

				}

                
				svBuildings[i] = new BuildingSaved[PlayerPrefs.GetInt("svF" + i + "Bc", 0)];
				for (int j = 0; j < svBuildings[i].Length; j++) {
					svBuildings[i][j] = new BuildingSaved(PlayerPrefs.GetString("svF" + i + "B" + j));
				}
			}

			svRespawns = new RespawnSaved[PlayerPrefs.GetInt("svRc", 0)];
			for (int j = 0; j < svRespawns.Length; j++) {
				svRespawns[j] = new RespawnSaved(PlayerPrefs.GetString("svR" + j));
			}

			svStatistics = PlayerPrefs.GetString("svStats");
			svStatisticsFactions = new string[PlayerPrefs.GetInt("svStatsFc", 0)];
			for (int i = 0; i < svStatisticsFactions.Length; i++) {
				svStatisticsFactions[i] = PlayerPrefs.GetString("svStatsF" + i);
			}

			svChosenUnits = new int[PlayerPrefs.GetInt("svChosenUc", 0)];
			for (int i = 0; i < svChosenUnits.Length; i++) {
				svChosenUnits[i] = PlayerPrefs.GetInt("svChosenU" + i, 0);
			}

			
			svBonuses = new BonusSaved[PlayerPrefs.GetInt("svBc", 0)];
			for (int j = 0; j < svBonuses.Length; j++) {
				svBonuses[j] = new BonusSaved(PlayerPrefs.GetString("svB" + j));
			}

		
			svActiveTile = new ActiveTileSaved[PlayerPrefs.GetInt("svATc", 0)];
			for (int i = 0; i < svActiveTile.Length; i++) {
				svActiveTile[i] = new ActiveTileSaved(PlayerPrefs.GetString("svAT" + i, "0, 0"));
			}
			
			// Without a stored flag the default "0, 0" splits into "0" and " 0", and int.Parse
			// accepts the leading space, so the flag loads at (0,0).
			svFlag = new FlagSaved(PlayerPrefs.GetString("svFL", "0, 0"));
			
			Log.message("GameSettings.Awake: money={0}, stars={1}, units upgrade levels={2}, missions states={3}, savedGameState={4}", money, stars, levels, states, savedGameState);
		}

		public bool IsGameToRestore {
			get {
				// Reports progress to resume if a battle is saved or at least one mission result
				// has been recorded.
				return savedGameState || missions.Count > 0;
			}
		}
		public bool IsSavedGameState {
			get {
				return savedGameState;
			}
		}
		public int Money {
			get {
				return money;
			}
		}
		public int Stars {
			get {
				return stars;
			}
		}
		public string SavedMissionName {
			get {
				return svMissionName;
			}
		}
		public int SavedMissionDifficulty {
			get {
				return svMissionDifficulty;
			}
		}
		public int SavedRoundId {
			get {
				return svRoundId;
			}
		}
		public int SavedBonusMultiplayer {
			get {
				return svBonusCostMultiplayer;
			}
		}
		/// <summary>
		/// These getters return the stored arrays themselves, so changes made by a caller alter
		/// this component's copy.
		/// </summary>
		public UnitSaved[][] SavedUnits {
			get {
				return svUnits;
			}
		}
		public BuildingSaved[][] SavedBuildings {
			get {
				return svBuildings;
			}
		}
		public RespawnSaved[] SavedRespawns {
			get {
				return svRespawns;
			}
		}
		public BonusSaved[] SavedBonus {
			get {
				return svBonuses;
			}
		}
        public PickedBonusSaved[][][] SavedPickedBonus {
            get {
                return svPickedBonus;
            }
        }
       
		public ActiveTileSaved[] SavedActiveTile {
			get {
				return svActiveTile;
			}
		}

		public FlagSaved SavedFlag {
			get {
				return svFlag;
			}
		}

		public string SavedStatistics {
			get {
				return svStatistics;
			}
		}
		public string[] SavedStatisticsFactions {
			get {
				return svStatisticsFactions;
			}
		}
		public int[] SavedChosenUnits {
			get {
				return svChosenUnits;
			}
		}
		public void AddMoney(int amount) {
			// Money is capped at 9999999; 9999990 plus 20 stores 9999999.
			money = Mathf.Min(money + amount, 9999999);
			PlayerPrefs.SetInt("money", money);
			PlayerPrefs.Save();
		}
		public void RemoveMoney(int amount) {
			// Money is clamped at 0 instead of going negative; 50 minus 80 stores 0.
			money -= amount;
			if (money < 0)
				money = 0;
			PlayerPrefs.SetInt("money", money);
			PlayerPrefs.Save();
		}
		public int GetUnitLevel(UnitClassType type) {
			// The enum value is used directly as an index into the 9-entry array.
			return unitsLevel[(int)type];
		}
		public void AddUnitLevel(UnitClassType type) {
			// Each call raises the level by one with no upper bound here, and saves at once.
			unitsLevel[(int)type]++;
			PlayerPrefs.SetInt("unit_ul_" + (int)type, unitsLevel[(int)type]);
		    PlayerPrefs.Save();
		}
		public MissionState GetMissionState(string name) {
			if (missions.ContainsKey(name))
				return missions[name];
			return MissionState.NotCompleted;
		}
		public void SetMissionState(string name, MissionState state) {
			int count;
			// For a known mission, stars change by the difference: moving from 1 to 3 adds 2. The
			// mission keeps its existing 1-based key number.
			if (missions.ContainsKey(name)) {
				stars -= (int)missions[name];
				stars += (int)state;
				count = missionNames.IndexOf(name) + 1;
			} else {
				// A new mission takes the next key number; with 4 stored missions it is written as
				// "m5_name" and the count becomes 5.
				count = missionNames.Count + 1;
				missionNames.Add(name);
				PlayerPrefs.SetInt("missions_count", missionNames.Count);
				PlayerPrefs.SetString("m" + count + "_name", name);
				stars += (int)state;
			}
			missions[name] = state;
			PlayerPrefs.SetInt("m" + count + "_state", (int)state);
			PlayerPrefs.Save();
		}
		public void SaveCurrentGameState() {
			if (Mission.Instance.Id == 1)
				return; // Мы не сохраняем прогресс тутора.
			// Deleting first uses the old array lengths to remove every indexed key from the
			// previous save, so a smaller new snapshot leaves no stale entries behind. It must run
			// before the sv* arrays below are replaced.
			DeleteCurrentGameState();

			//saving mission, difficulty and round
			svMissionName = MissionsInfo.missionsInfo[Mission.Instance.Id - 1].sceneName;
			svMissionDifficulty = (int)MissionsInfo.CurMissionDifficulty;
			svRoundId = SceneManager.Instance.RoundId;

			svMissionStatus = new int[Mission.Instance.missionObjectives.Length];
			for (int i = 0; i < Mission.Instance.missionObjectives.Length; i++) {
				svMissionStatus[i] = (int)Mission.Instance.missionObjectives[i].status;
			}

			// The number of bonuses bought so far is stored as the bonus cost multiplier.
			svBonusCostMultiplayer = Mission.Instance.BoughtBonusCount;
			
            
			//saving factions state and buildings state
			svUnits = new UnitSaved[SceneManager.Instance.factions.Length][];
			svPickedBonus = new GameSettings.PickedBonusSaved[SceneManager.Instance.factions.Length][][];
			svBuildings = new BuildingSaved[SceneManager.Instance.factions.Length][];
			svActiveTile = new ActiveTileSaved[Mission.Instance.UsedActiveTiles.Count];

			for (int i = 0; i < SceneManager.Instance.factions.Length; i++) {
				svUnits[i] = new UnitSaved[SceneManager.Instance.factions[i].Units.Count];
                svPickedBonus[i] = new GameSettings.PickedBonusSaved[SceneManager.Instance.factions[i].Units.Count][];
				// j starts at -1 and is pre-incremented, so the foreach fills slots 0 to Count-1
				// in enumeration order.
				int j = -1; 
				foreach (Unit unit in SceneManager.Instance.factions[i].Units) {
					svUnits[i][++j] = new UnitSaved(
						(int)unit.unitType,
						unit.level,
						unit.CurHealth,
						unit.CurAmmo,
						unit.unitStaticNum,
						unit.isDefender,

                     
						unit.MapPosition,
						unit.MoveDirection
                    );
                    // Units without picked bonuses leave their slot null; the write loop below
                    // then skips their count key.
                    if (unit.isBonusPicked.Count > 0) {
                        svPickedBonus[i][j] = new PickedBonusSaved[unit.isBonusPicked.Count];
                        for (int k = 0; k < unit.isBonusPicked.Count; k++) {
                            svPickedBonus[i][j][k] = new PickedBonusSaved(unit.isBonusPicked[k].Param, unit.isBonusPicked[k].isActive ? 1 : 0, unit.isBonusPicked[k].OnEndShoot ? 1 : 0);
                        }
                    }
                }
				svBuildings[i] = new BuildingSaved[SceneManager.Instance.factions[i].Buildings.Count];
				j = -1;
				foreach (Building building in SceneManager.Instance.factions[i].Buildings) {
					svBuildings[i][++j] = new BuildingSaved(
						building.CurHealth,
						building.MapPosition
					);
				}
			}

			svRespawns = new RespawnSaved[SceneManager.Instance.RespawnPoints.Count];
			int k1 = -1;
			foreach (RespawnPoint respawnPoint in SceneManager.Instance.RespawnPoints) {
				svRespawns[++k1] = new RespawnSaved(
					(int) respawnPoint.spawnCondition,
					respawnPoint.NextSpawn,
					respawnPoint.MapPoint
				);
			}

			svStatistics = StatisticsManager.CodeToString();
			svStatisticsFactions = new string[StatisticsManager.FactionData.Length];
			k1 = -1;
			
			foreach (StatisticsManager.FactionStatistics factionData in StatisticsManager.FactionData) {
				svStatisticsFactions[++k1] = factionData.CodeToString();
			}

			// A null selfUnitsType saves an empty list of chosen units.
			svChosenUnits = new int[SceneManager.selfUnitsType != null ? SceneManager.selfUnitsType.Length : 0];
			for (int j = 0; j < svChosenUnits.Length; j++) {
				svChosenUnits[j] = (int)SceneManager.selfUnitsType[j];
			}
			
			
			if (BonusManager.Instance != null) {
				svBonuses = new BonusSaved[BonusManager.Instance.SpawnControl.Count];
				for (int j = 0; j < BonusManager.Instance.SpawnControl.Count; j++) {
					// While a spawn point's bonus is on the map, its position is kept and the
					// counter saved as 0. Otherwise the current delay is kept and the position is
					// Point.Unspecified.
					if(BonusManager.Instance.SpawnControl[j].ControlledBonus!=null)
						svBonuses[j] = new BonusSaved(
							0,
							BonusManager.Instance.SpawnControl[j].SpawRoundDelay,
							BonusManager.Instance.SpawnControl[j].Type,
							BonusManager.Instance.SpawnControl[j].ControlledBonus.MapPosition
						);
					else 
						svBonuses[j] = new BonusSaved (
							BonusManager.Instance.SpawnControl[j].CurrentDelay,
							BonusManager.Instance.SpawnControl[j].SpawRoundDelay,
							BonusManager.Instance.SpawnControl[j].Type,
							Point.Unspecified
						);
					
				}
					
			}
			// The array was sized for all used active tiles, but only ActiveButton tiles are
			// recorded, so iATile counts the filled slots.
			int iATile = 0;
			foreach (BaseActiveTile tile in Mission.Instance.UsedActiveTiles) {
				ActiveButton button = tile as ActiveButton;
				if (button != null) {
					svActiveTile[iATile++] = new ActiveTileSaved(
						button.MapPosition,
						button.tileType
					);
				}
			}
			Array.Resize(ref svActiveTile, iATile); // only the buttons have records
				
			if (FlagManager.Instance != null) {
				// A carried flag is saved at the carrier's position, a dropped flag at its own.
				// With no FlagManager, svFlag keeps whatever value it already had.
				if (FlagManager.Instance.UnitWhoPicked != null) {
					svFlag.MapPosition = FlagManager.Instance.UnitWhoPicked.MapPosition;
				} else {
					svFlag.MapPosition = FlagManager.Instance.MapPosition;
				}
			}


			PlayerPrefs.SetString("svMission", svMissionName);
			PlayerPrefs.SetInt("svDifficulty", svMissionDifficulty);
			PlayerPrefs.SetInt("svRound", svRoundId);
			PlayerPrefs.SetInt("svMSc", svMissionStatus.Length);
			for (int i = 0; i < svMissionStatus.Length; i++) {
				PlayerPrefs.SetInt("svMS" + i, svMissionStatus[i]);
			}
			PlayerPrefs.SetInt("svBonusCost", svBonusCostMultiplayer);
			PlayerPrefs.SetInt("svFc", svUnits.Length);
			
			for (int i = 0; i < svUnits.Length; i++) {
				PlayerPrefs.SetInt("svF" + i + "Uc", svUnits[i].Length);
				for (int j = 0; j < svUnits[i].Length; j++) {
					PlayerPrefs.SetString("svF" + i + "U" + j, svUnits[i][j].CodeToString());
                    // Writing "svPBc" only for non-null entries means Awake reads a count of 0 for
                    // those units.
                    if (svPickedBonus[i][j] != null) {
                        PlayerPrefs.SetInt("svPBc" + i + j, svPickedBonus[i][j].Length);
                        for (int k = 0; k < svPickedBonus[i][j].Length; k++) {
                            PlayerPrefs.SetString("svPB" + i + j + k, svPickedBonus[i][j][k].CodeToString());
                        }
                    }
				}
				PlayerPrefs.SetInt("svF" + i + "Bc", svBuildings[i].Length);
				for (int j = 0; j < svBuildings[i].Length; j++) {
					PlayerPrefs.SetString("svF" + i + "B" + j, svBuildings[i][j].CodeToString());
				}
			}
			PlayerPrefs.SetInt("svRc", svRespawns.Length);
			for (int j = 0; j < svRespawns.Length; j++) {
				PlayerPrefs.SetString("svR" + j, svRespawns[j].CodeToString());
			}
			PlayerPrefs.SetString("svStats", svStatistics);
			PlayerPrefs.SetInt("svStatsFc", svStatisticsFactions.Length);
			for (int j = 0; j < svStatisticsFactions.Length; j++) {
				PlayerPrefs.SetString("svStatsF" + j, svStatisticsFactions[j]);
			}
			
			PlayerPrefs.SetInt("svChosenUc", svChosenUnits.Length);
			for (int j = 0; j < svChosenUnits.Length; j++) {
				PlayerPrefs.SetInt("svChosenU" + j, svChosenUnits[j]);
			}
			// lockUnit is written only when it is nonzero; DeleteCurrentGameState removes it in
			// any case.
			if (SceneManager.Instance.lockUnit != 0)
				PlayerPrefs.SetInt("lockUnit", SceneManager.Instance.lockUnit);
			
			
			// With no BonusManager neither "svBc" nor any "svB" entry is written, so the next
			// Awake loads no bonuses.
			if (BonusManager.Instance != null) {
				PlayerPrefs.SetInt("svBc", BonusManager.Instance.SpawnControl.Count);
				for (int j = 0; j < svBonuses.Length; j++) {
					PlayerPrefs.SetString("svB" + j, svBonuses[j].CodeToString());
				}
			}
			PlayerPrefs.SetInt("svATc", svActiveTile.Length);
			for (int j1 = 0; j1 < svActiveTile.Length; j1++) {
				PlayerPrefs.SetString("svAT" + j1, svActiveTile[j1].CodeToString());
			}

			PlayerPrefs.SetString("svFL", svFlag.CodeToString());
			// The marker key is written last, just before the flush, and Awake tests only for its
			// presence.
			PlayerPrefs.SetInt("isGameSaved", 1);
			PlayerPrefs.Save();
			
			savedGameState = true;
			
		}
		public void DeleteCurrentGameState() {
			// Nothing is removed unless a save is currently flagged, so calling this twice is
			// harmless.
			if (!savedGameState)
				return;
			savedGameState = false;
			PlayerPrefs.DeleteKey("isGameSaved");
			PlayerPrefs.DeleteKey("svMission");
			PlayerPrefs.DeleteKey("svDifficulty");
			PlayerPrefs.DeleteKey("svRound");
			PlayerPrefs.DeleteKey("svMSc");
			// Keys are found from the in-memory array lengths, which Awake or the last
			// SaveCurrentGameState must have kept matched to what is stored.
			for (int i = 0; i < svMissionStatus.Length; i++) {
				PlayerPrefs.DeleteKey("svMS" + i);
			}
			PlayerPrefs.DeleteKey("svBonusCost");
			PlayerPrefs.DeleteKey("svFc");
			for (int i = 0; i < svUnits.Length; i++) {
				PlayerPrefs.DeleteKey("svF" + i + "Uc");
				for (int j = 0; j < svUnits[i].Length; j++) {
					PlayerPrefs.DeleteKey("svF" + i + "U" + j);
                    // The picked bonus count is read back from PlayerPrefs so that exactly the
                    // stored entries are removed.
                    int picedBonusLenght = PlayerPrefs.GetInt("svPBc" + i + j, 0);
                    for (int k = 0; k < picedBonusLenght; k++) {
                        PlayerPrefs.DeleteKey("svPB" + i + j + k);
                    }
                    PlayerPrefs.DeleteKey("svPBc" + i + j);
				}
				PlayerPrefs.DeleteKey("svF" + i + "Bc");
				for (int j = 0; j < svBuildings[i].Length; j++) {
					PlayerPrefs.DeleteKey("svF" + i + "B" + j);
				}
			}
			PlayerPrefs.DeleteKey("svRc");
			for (int j = 0; j < svRespawns.Length; j++) {
				PlayerPrefs.DeleteKey("svR" + j);
			}
			PlayerPrefs.DeleteKey("svStats");
			PlayerPrefs.DeleteKey("svStatsFc");
			for (int j = 0; j < svStatisticsFactions.Length; j++) {
				PlayerPrefs.DeleteKey("svStatsF" + j);
			}

			PlayerPrefs.DeleteKey("svChosenUc");
			for (int j = 0; j < svChosenUnits.Length; j++) {
				PlayerPrefs.DeleteKey("svChosenU" + j);
			}
			PlayerPrefs.DeleteKey("lockUnit");
			for (int j = 0; j < svBonuses.Length; j++) {
				PlayerPrefs.DeleteKey("svB" + j);
			}
			PlayerPrefs.DeleteKey("svBc");
			for (int i = 0; i < svActiveTile.Length; i++) {
				PlayerPrefs.DeleteKey("svAT" + i);
			}
			PlayerPrefs.DeleteKey("svATc");
			PlayerPrefs.DeleteKey("svFL");
			
			PlayerPrefs.Save();
		}
		
		
		public void RestoreMissionStatus() {
			// The current mission name and index are set from Mission.Instance.Id (1-based) even
			// when nothing is restored.
			MissionsInfo.CurMission.sceneName = MissionsInfo.missionsInfo[Mission.Instance.Id - 1].sceneName;
			MissionsInfo.CurMissionIndex = Mission.Instance.Id - 1;
			// Restoring happens only when a saved battle exists and it belongs to this scene.
			if (savedGameState == false || SavedMissionName != MissionsInfo.CurMission.sceneName) {
				return;
			}

			MissionsInfo.CurMissionDifficulty = (MissionDifficulty)Instance.SavedMissionDifficulty;
			for (int i = 0; i < Mission.Instance.missionObjectives.Length; i++) {
				// Assumes the saved objective list is at least as long as this mission's objective
				// list.
				Mission.Instance.missionObjectives[i].status = (MissionObjectiveStatus)svMissionStatus[i];
			}
		}

		public void SaveTutorialState() {
			// Stored inverted: 0 while the tutorial is running, 1 once it is done. This method
			// does not call PlayerPrefs.Save, so the value reaches disk only with a later Save.
			PlayerPrefs.SetInt("TutorialState", Tutorial.inProgress ? 0 : 1);
		}

		public void LoadTutorialState() {
			  // A missing key reads as 0, so a fresh install starts with the tutorial in progress.
			  Tutorial.inProgress = PlayerPrefs.GetInt("TutorialState")!=0 ? false : true;
		}

        public void SaveGUITutorialState() {
            PlayerPrefs.SetInt("GUITutorialState", TutorialGUI.inProgress ? 0 : 1);
        }

        public void LoadGUITutorialState() {
            // Same inverted encoding as the gameplay tutorial; visit flags are then copied into
            // each event, and a missing key counts as not visited.
            TutorialGUI.inProgress = PlayerPrefs.GetInt("GUITutorialState") != 0 ? false : true;
            if (TutorialGUI.Instance != null) {
                for (int i = 0; i < TutorialGUI.Instance.TutorialEvents.Length; i++) { 
                    TutorialGUI.Instance.TutorialEvents[i].WasVisit = (PlayerPrefs.GetInt("GUITutorialVisit" + i, 0) == 1 ? true : false);
                }
            }
        }

        public void SetVisitGUITutorialEvent(int index) { 
            PlayerPrefs.SetInt("GUITutorialVisit"+index, 1);
        }

        public void SetVisitToolTip(int level) { 
        PlayerPrefs.SetInt("TT"+level, 1);
        }
        public bool IsVisitToolTip(int level) { 
           // -1 marks a missing key; any stored value, including 0, counts as visited.
           if (PlayerPrefs.GetInt("TT"+level,-1) == -1)
               return false;
           else return true;
        }
		/// <summary>
		/// Saved active button: its tile type and map cell, encoded as "type|x,y"; type 2 at (3,5)
		/// gives "2|3,5".
		/// </summary>
		public struct ActiveTileSaved {
			public int ButtonType;
			public Point MapPosition;

			private static char s_separator = '|';

			public ActiveTileSaved(Point mapPosition, ActiveButton.ActiveTileType type) {
				MapPosition = mapPosition;
				ButtonType = (int)type;
			}
			public ActiveTileSaved(string pData) {
				// The text must have a '|' and a comma-separated pair of integers, otherwise
				// indexing or int.Parse throws.
				string[] data = pData.Split(s_separator);
				Debug.Log(data[0]);
				ButtonType = int.Parse(data[0]);
				string[] dataPosition = data[1].Split(',');
				MapPosition = new Point(
					int.Parse(dataPosition[0]),
					int.Parse(dataPosition[1])
				);
			}
			public string CodeToString() {
				return string.Format("{0}{1}{2},{3}",
					ButtonType, s_separator,
					MapPosition.X, MapPosition.Y
				);
			}

		}
		/// <summary>
		/// Saved bonus spawn point, encoded as "counter|delay|type|x,y"; counter 0, delay 3, type 1
		/// at (4,7) gives "0|3|1|4,7".
		/// </summary>
		public struct BonusSaved {
			public int CurSpawnCounter;
			public int SpawnDelay;
			public int BonusType;
			public Point MapPosition;
			private static char s_separator = '|';

			public BonusSaved(int curSpawnCounter, int spawnDelay, BonusInfoType bonusType, Point mapPosition) {
				CurSpawnCounter = curSpawnCounter;
				BonusType = (int)bonusType;
				MapPosition = mapPosition;
				SpawnDelay = spawnDelay;
			}
			public BonusSaved(string pData) {
				string[] data = pData.Split(s_separator);
				CurSpawnCounter = int.Parse(data[0]);
				SpawnDelay = int.Parse(data[1]);
				BonusType = int.Parse(data[2]);
				// Point.Unspecified is written and read back through its X and Y, so it survives
				// the round trip as the same coordinates.
				string[] dataPosition = data[3].Split(',');
				MapPosition = new Point(
					int.Parse(dataPosition[0]),
					int.Parse(dataPosition[1])
				);
			}
			public string CodeToString() {
				return string.Format("{0}{1}{2}{3}{4}{5}{6},{7}",
					CurSpawnCounter, s_separator,
					SpawnDelay, s_separator,
					BonusType, s_separator,
					MapPosition.X, MapPosition.Y
				);
			}
		}
		/// <summary>
		/// Saved building health and cell, encoded as "health|x,y"; 120 at (2,9) gives "120|2,9".
		/// </summary>
		public struct BuildingSaved {
		    public int health;
			public Point mapPosition;
			private static char s_separator = '|';
			public BuildingSaved(int pHealth, Point pMapPosition) {
				health = pHealth;
				mapPosition = pMapPosition;
			}
			public BuildingSaved(string pData) {
				string[] data = pData.Split(s_separator);
				health = int.Parse(data[0]);


				string[] dataPosition = data[1].Split(',');
				mapPosition = new Point(
					int.Parse(dataPosition[0]),
					int.Parse(dataPosition[1])
					);
			}
			public string CodeToString() {
				return string.Format("{0}{1}{2},{3}",
					health, s_separator,
					mapPosition.X, mapPosition.Y
					);
			}
		}
		/// <summary>
		/// Saved flag cell as a bare "x,y" pair with no '|' separator.
		/// </summary>
		public struct FlagSaved {
			public Point MapPosition;

			public FlagSaved(string pData) {
				string[] data = pData.Split(',');
				MapPosition = new Point(
					int.Parse(data[0]),
					int.Parse(data[1])
				);
			}
			public string CodeToString() {
				return string.Format("{0},{1}",
					MapPosition.X, MapPosition.Y
				);
			}

		}

        /// <summary>
        /// Saved picked bonus, encoded as "active|endShoot|p0,p1,p2,p3,p4,p5"; both flags are
        /// stored as 0 or 1.
        /// </summary>
        public struct PickedBonusSaved {

            public int[] BonusParam;
            public int isActive;
            public int isEndShoot;
            
            private static char s_separator = '|';

            public PickedBonusSaved(int[] bonusParam, int active, int endShoot) {
                BonusParam = bonusParam;
                isActive = active;
                isEndShoot = endShoot;
            }

            public PickedBonusSaved(string pData) {
                string[] data = pData.Split(s_separator);
                isActive = int.Parse(data[0]);
                isEndShoot = int.Parse(data[1]);
                string[] dataPosition = data[2].Split(',');
                // Exactly six parameters are read back, and CodeToString needs BonusParam to hold
                // at least six entries.
                BonusParam = new int[] {
				    int.Parse(dataPosition[0]),
				    int.Parse(dataPosition[1]),
                    int.Parse(dataPosition[2]),
                    int.Parse(dataPosition[3]),
                    int.Parse(dataPosition[4]),
                    int.Parse(dataPosition[5])
				};
            }

            public string CodeToString() {
                return string.Format("{0}{1}{2}{3}{4},{5},{6},{7},{8},{9}",
                    isActive, s_separator,
                    isEndShoot, s_separator,
                    BonusParam[0], BonusParam[1],
                    BonusParam[2], BonusParam[3],
                    BonusParam[4], BonusParam[5]
				);
            }

        }
        
		/// <summary>
		/// Saved respawn point, encoded as "condition|next|x,y"; condition 1, next spawn 4 at (0,6)
		/// gives "1|4|0,6".
		/// </summary>
		public struct RespawnSaved {
			public int spawnCondition;
			public int nextSpawn;
			public Point mapPosition;
			private static char s_separator = '|';
			public RespawnSaved(int pSpawnCondition, int pNextSpawn, Point pMapPosition) {
				spawnCondition = pSpawnCondition;
				nextSpawn = pNextSpawn;
				mapPosition = pMapPosition;
			}
			public RespawnSaved(string pData) {
				string[] data = pData.Split(s_separator);
				spawnCondition = int.Parse(data[0]);
				nextSpawn = int.Parse(data[1]);
				string[] dataPosition = data[2].Split(',');
				mapPosition = new Point(
					int.Parse(dataPosition[0]),
					int.Parse(dataPosition[1])
				);
			}
			public string CodeToString() {
				return string.Format("{0}{1}{2}{3}{4},{5}",
					spawnCondition, s_separator,
					nextSpawn, s_separator,
					mapPosition.X, mapPosition.Y
				);
			}
		}
		/// <summary>
		/// Saved unit state; isDefender is kept as 0 or 1 so that every field encodes as an integer
		/// except the direction.
		/// </summary>
		public struct UnitSaved {
			public int unitType;

			public int level;
			public int health;
			public int ammo;
			public int unitStaticNum;
			public int isDefender;
			
			public Point mapPosition;
			public Vector3 moveDirection;
			private static char s_separator = '|';
			public UnitSaved(int pUnitType, int pLevel, int pHealth, int pAmmo,
				int pUnitStaticNum, bool defender,
				Point pMapPosition, Vector3 pMoveDirection) {
				unitType = pUnitType;

				level = pLevel;
				health = pHealth;
				ammo = pAmmo;
				unitStaticNum = pUnitStaticNum;
				isDefender = defender ? 1 : 0;
				
				mapPosition = pMapPosition;
				moveDirection = pMoveDirection;
			}
			public UnitSaved(string pData) {
				string[] data = pData.Split(s_separator);
				unitType = int.Parse(data[0]);

				level = int.Parse(data[1]);
				health = int.Parse(data[2]);
				ammo = int.Parse(data[3]);
				unitStaticNum = int.Parse(data[4]);
				isDefender = int.Parse(data[5]);

				string[] dataPosition = data[6].Split(',');
				mapPosition = new Point(
					int.Parse(dataPosition[0]),
					int.Parse(dataPosition[1])
				);

				// The direction uses ';' between components because ',' already separates the two
				// position coordinates within the same field.
				dataPosition = data[7].Split(';');
				moveDirection = new Vector3(
					float.Parse(dataPosition[0]),
					float.Parse(dataPosition[1]),
					float.Parse(dataPosition[2])
				);
			}
			public string CodeToString() {
				// Produces "type|level|health|ammo|num|defender|x,y|dx;dy;dz" with direction
				// components rounded to at most four decimals. Direction (1, 0, -0.5) becomes
				// "1;0;-0.5", and 0.123456 becomes 0.1235.
				return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12},{13}{14}{15:0.####};{16:0.####};{17:0.####}",
					unitType, s_separator,
					level, s_separator,
					health, s_separator,
					ammo, s_separator,
					unitStaticNum, s_separator,
					isDefender, s_separator,
					mapPosition.X, mapPosition.Y, s_separator,
					moveDirection.x, moveDirection.y, moveDirection.z
				);
			}
		}
	}
}
