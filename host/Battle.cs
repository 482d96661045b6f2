// One plain battle layout for every missionN: a 10x8 hex map ("Ground" with its Tile cells and RespawnPoints),
// SceneManager with its two FactionManagers, Mission, AI, input, cameras, HUD, and one of each map object
// (buildings, an energy station, a bonus spawn, an active button, a teleport pair, a flag, a support unit), and enemy
// reinforcements in missions 3 (every other round) and 10 and 19 (once the flag is taken); in mission 4 a hostage.
// Built as a template once per mission and Player.Reset, then cloned, so every script wakes with its fields set.
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;
using B = CosmoBattles.Host.Build;

namespace CosmoBattles.Host
{
	/// <summary>
	/// Builds every mission's scene from code. Every cell constant below must lie inside Columns x
	/// Rows, since tiles are looked up by cell and a missing key throws KeyNotFoundException.
	/// </summary>
	public static class Battle
	{
		/// <summary>
		/// 10 x 8 gives 80 Tile objects, with x running from 0 to 9 and y from 0 to 7.
		/// </summary>
		public const int Columns = 10, Rows = 8;

		// Where the squad lands, captain first (as many as MissionInfo.unitsCount).
		public static readonly Point[] SquadCells = { new Point(1, 2), new Point(1, 4), new Point(0, 1), new Point(0, 3), new Point(0, 5) };
		// Enemy landing cells and classes.
		public static readonly Point[] EnemyCells = { new Point(7, 2), new Point(8, 4), new Point(9, 6) };
		/// <summary>
		/// Paired by index with EnemyCells: the tank lands at (7, 2), the fighter at (8, 4) and the
		/// artillery at (9, 6).
		/// </summary>
		static readonly UnitClassType[] enemyTypes = { UnitClassType.MeleeTank, UnitClassType.Fighter, UnitClassType.Arta };
		public static readonly Point SupportCell = new Point(9, 3), BuildingCell = new Point(7, 6), StationCell = new Point(9, 0),
			OutpostCell = new Point(0, 7), ButtonCell = new Point(3, 6), MineCell = new Point(6, 6), TeleportA = new Point(3, 1),
			TeleportB = new Point(6, 1), FlagCell = new Point(4, 4), CaravanCell = new Point(3, 7), PointCell = new Point(8, 6),
			HomeCell = new Point(2, 6), ConvoyCell = new Point(2, 0), ReinforcementCell = new Point(9, 4), HostageCell = new Point(5, 5),
			PrisonCell = new Point(6, 5);
		/// <summary>
		/// Hills become Unpassable tiles and carry the animated rocks. A cell listed both here and
		/// in holes ends up Unpassable, because hills are tested first.
		/// </summary>
		static readonly Point[] hills = { new Point(5, 2), new Point(5, 3) };
		static readonly Point[] holes = { new Point(4, 6) };
		/// <summary>
		/// The cells the energy station's shield closes.
		/// </summary>
		static readonly Point[] shielded = { new Point(8, 0), new Point(9, 1) };

		/// <summary>
		/// One template per mission number, reused by every later Build of that mission.
		/// </summary>
		static Dictionary<int, GameObject> templates = new Dictionary<int, GameObject>();

		public static void Build(int n)
		{
			GameObject template;
			// A destroyed template compares equal to null under Unity's equality, so it is rebuilt
			// rather than cloned.
			if (!templates.TryGetValue(n, out template) || template == null)
				templates[n] = template = Template(n);
			GameObject scene = (GameObject)UnityEngine.Object.Instantiate(template);
			// Instantiate appends "(Clone)" to the name, so the plain "missionN" name is set
			// again.
			scene.name = "mission" + n;
		}

		// World position of the centre of map cell (i,j) (MapManager's HexagonMap, map origin at the world origin).
		public static Vector3 CellPos(Point p, float y = 0.02f)
		{
			// Flat-topped hex layout: columns sit 1.5 * size apart and rows sqrt(3) * size apart,
			// and odd columns are pushed half a row further toward negative z. For (1, 2): x =
			// 2.16, z = -2.494 * 2.5 = -6.24.
			const float size = 1.44f;
			return new Vector3(1.5f * size * p.X, y, -(float)Math.Sqrt(3) * size * (p.Y + 0.5f * (p.X & 1)));
		}

		static GameObject At(string name, GameObject parent, Point cell)
		{
			GameObject go = B.Obj(name, parent);
			go.transform.position = CellPos(cell);
			return go;
		}

		/// <summary>
		/// n is 1-based. missionsInfo[n - 1] throws for an n below 1 or beyond the list.
		/// </summary>
		static GameObject Template(int n)
		{
			MissionInfo info = MissionsInfo.missionsInfo[n - 1];
			GameObject settings = Menus.GameSettingsGO(), library = BattlePrefabs.PrefabsLibrary();
			GameObject achive = library.GetComponent<PrefabsLibrary>().AchivePrefab, spawnAnim = BattlePrefabs.SpawnAnim();
			GameObject enemySupport = BattlePrefabs.UnitPrefab(UnitClassType.Support, 0, Faction.AI);
			// Mission 8's caravan belongs to the enemy, so its transport is an AI prefab.
			// Elsewhere the transport is the player's, matching the caravan point's faction below.
			GameObject transport = BattlePrefabs.UnitPrefab(UnitClassType.Transport, 0, n == 8 ? Faction.AI : Faction.User);
			GameObject hostageUnit = BattlePrefabs.UnitPrefab(UnitClassType.Support, 0, Faction.User);
			// The first mission (a patrol) meets the tank alone.
			GameObject[] enemies = new GameObject[n == 1 ? 1 : enemyTypes.Length];
			// enemies[0] is always the tank. Mission 5's kill objective and the reinforcement
			// point both rely on that.
			for (int i = 0; i < enemies.Length; i++)
				enemies[i] = BattlePrefabs.UnitPrefab(enemyTypes[i], 0, Faction.AI);
			GameObject unitIcon = BattlePrefabs.UnitIcon(), bullet = B.Picture("Bullet"), iconCell = B.Picture("IconCell");
			GameObject banner = BattlePrefabs.EndTurnBanner(), pause = BattlePrefabs.PauseScreen(), result = BattlePrefabs.ResultScreen();
			GameObject infoScreen = BattlePrefabs.UnitInfoScreen(), tipWindow = BattlePrefabs.TipWindow();
			GameObject[] bonuses = BattlePrefabs.BonusPrefabs(), bonusIcons = BattlePrefabs.BonusIcons();
			GameObject pickedFlag = BattlePrefabs.PickedFlag(), textWindow = Menus.ToolTipWindow();
			GameObject moveArrow = BattlePrefabs.Arrow("MoveArrow"), shootArrow = BattlePrefabs.Arrow("ShootArrow");
			GameObject hider = B.Picture("TutorialHider");
			GameObject explosion = BattlePrefabs.Effect("MineExplosion", 1.5f), sphere = BattlePrefabs.Effect("TeleportSphere", 1.3f);
			GameObject[] hits = new GameObject[5];
			for (int i = 0; i < hits.Length; i++)
				hits[i] = BattlePrefabs.Effect("Hit" + i, 0.5f);
			GameObject[] blasts = { BattlePrefabs.Effect("Explosion0", 1f), BattlePrefabs.Effect("Explosion1", 1f) };

			return B.Prefab(() =>
			{
				GameObject root = B.Obj("mission" + n);

				// The persistent singletons (GameSettingsGO, PrefabsLibraryGO, AchivePrefab, Versions).
				MainScript main = B.Add<MainScript>("MainScript", root);
				main.settingsPrefab = settings;
				main.prefabsLibraryPrefab = library;
				main.AchivePrefab = achive;

				// The map camera looks down at the map at 60 degrees.
				Camera cam = B.MainCamera("Main Camera", root, new Vector3(5, 20, -20));
				cam.transform.rotation = Quaternion.Euler(60, 0, 0);
				CameraManager cm = cam.gameObject.AddComponent<CameraManager>();
				// The x bounds match the ground collider's x span of -5 to 25.
				cm.xMin = -5; cm.xMax = 25; cm.zMin = -50; cm.zMax = 5;
				GameObject background = B.Obj("Background", cam.gameObject);
				cm.backBig = B.Texture("BackBig", background);
				cm.backSmall = B.Texture("BackSmall", background);

				// The map: Ground holds its size, the map and the selection grid; a thin collider takes taps on cells.
				GameObject ground = B.Obj("Ground", root);
				ground.AddComponent<GroundManager>().mapSize = new Vector2(Columns, Rows);
				ground.AddComponent<MapManager>();
				ground.AddComponent<HexGridController>();
				BoxCollider gc = ground.AddComponent<BoxCollider>();
				// The collider spans x -5 to 25 and z -26 to 4, with its top at y 0. The cells run
				// from x 0 to 19.44 and from z 0 to about -18.7, so every cell is covered, and
				// CellPos's default y of 0.02 sits just above the collider.
				gc.center = new Vector3(10, -0.05f, -11);
				gc.size = new Vector3(30, 0.1f, 30);
				Dictionary<Point, Tile> tiles = new Dictionary<Point, Tile>();
				for (int i = 0; i < Columns; i++)
					for (int j = 0; j < Rows; j++)
					{
						Point p = new Point(i, j);
						Tile t = At("Tile_" + i + "_" + j, ground, p).AddComponent<Tile>();
						t.X = i;
						t.Y = j;
						t.tileType = Array.IndexOf(hills, p) >= 0 ? TileType.Unpassable : Array.IndexOf(holes, p) >= 0 ? TileType.Flyable : TileType.Passable;
						tiles[p] = t;
					}
				List<RespawnPoint> squad = new List<RespawnPoint>();
				for (int i = 0; i < info.unitsCount; i++)
				{
					// Each squad slot becomes a one-time spawn point on its tile. Slot 0 is the
					// captain and is later handed to InputManager.
					RespawnPoint rp = tiles[SquadCells[i]].gameObject.AddComponent<RespawnPoint>();
					rp.faction = Faction.User;
					rp.spawnCondition = SpawnCondition.Once;
					squad.Add(rp);
				}
				List<RespawnPoint> enemyPoints = new List<RespawnPoint>();
				for (int i = 0; i < enemies.Length; i++)
				{
					RespawnPoint rp = tiles[EnemyCells[i]].gameObject.AddComponent<RespawnPoint>();
					rp.faction = Faction.AI;
					rp.unitToSpawn = enemies[i];
					rp.spawnCondition = SpawnCondition.Once;
					enemyPoints.Add(rp);
				}
				// Mission 4: a hostage of the player's (spawned last, locked) held by the enemy prison beside it.
				if (n == 4)
				{
					RespawnPoint hostage = tiles[HostageCell].gameObject.AddComponent<RespawnPoint>();
					hostage.faction = Faction.User;
					hostage.unitToSpawn = hostageUnit;
					hostage.spawnCondition = SpawnCondition.Once;
					hostage.lockUnit = true;
				}
				// Reinforcements: in mission 3 every other round from the end of round 2; in the flag missions once the flag
				// is taken (the flag switches the point on).
				RespawnPoint reinforcement = null;
				if (n == 3 || n == 10 || n == 19)
				{
					reinforcement = tiles[ReinforcementCell].gameObject.AddComponent<RespawnPoint>();
					reinforcement.faction = Faction.AI;
					reinforcement.unitToSpawn = enemies[0];
					// Mission 3 spawns every round starting from round 2 and is enabled from the
					// start. Missions 10 and 19 spawn once, and their point stays disabled until
					// the flag, which holds it in RespPointToActive, enables it.
					reinforcement.spawnCondition = n == 3 ? SpawnCondition.OneRound : SpawnCondition.Once;
					reinforcement.startingFrom = n == 3 ? 2 : 0;
					reinforcement.enabled = n == 3;
				}
				// Mission 8: the enemy caravan; 9 and 16: the player's own caravan, beside the squad.
				RespawnPoint caravan = null;
				if (n == 8 || n == 9 || n == 16)
				{
					// Mission 8 uses CaravanCell (3, 7); missions 9 and 16 use ConvoyCell (2, 0).
					caravan = tiles[n == 8 ? CaravanCell : ConvoyCell].gameObject.AddComponent<RespawnPoint>();
					caravan.faction = n == 8 ? Faction.AI : Faction.User;
					caravan.unitToSpawn = transport;
					caravan.spawnCondition = SpawnCondition.Once;
				}

				// Scenery whose idle animations SceneManager shuffles.
				GameObject decor = B.Obj("StaticObjects", root);
				// Unity throws when a tag not defined in the project is assigned, so
				// "StaticObjects", "Building" and "Unit" must exist there.
				decor.tag = "StaticObjects";
				foreach (Point p in hills)
					B.Anim(At("Rock", decor, p), "RockMesh", "rock_idle", 4f);

				Shadow shadow = B.Add<Shadow>("Shadow", root);
				shadow.shadowFlyOffset = new Vector3(0, -0.58f, 0);
				shadow.shadowGroundOffset = new Vector3(0, 0.01f, 0);

				Effects fx = B.Add<Effects>("Effects", root);
				// Sources 0-2 take the clip each call gives; the fourth holds its own heal sound (PlayHealRandomSound).
				for (int i = 0; i < 3; i++)
					fx.gameObject.AddComponent<AudioSource>();
				// Keep this after the loop: the source holding the heal clip must be the fourth
				// one added.
				fx.gameObject.AddComponent<AudioSource>().clip = B.Clip("HealSound", 3f);
				fx.MainMusic = B.Add<AudioSource>("BattleMusic", fx.gameObject);
				// Three clips per class, named class + "Shot" + 0..2 (for example "HeavyShot2").
				// The lists must already exist, since only Add is called on them.
				foreach (var list in new[] { Tuple.Create("Airplane", fx.Airplane), Tuple.Create("Heavy", fx.Heavy), Tuple.Create("Range", fx.Range),
					Tuple.Create("Fighter", fx.Fighter), Tuple.Create("Art", fx.Art), Tuple.Create("Support", fx.Support) })
					for (int i = 0; i < 3; i++)
						list.Item2.Add(B.Clip(list.Item1 + "Shot" + i, 3f));
				foreach (string s in new[] { "FlyMove", "HeavyMove", "FighterMove", "ArtMove" })
					fx.MoveUnit.Add(B.Clip(s, 3f));
				fx.DestroyUnit.Add(B.Clip("Destroy0", 3f));
				fx.DestroyUnit.Add(B.Clip("Destroy1", 3f));
				fx.bonusPickUp = B.Clip("BonusPickUp", 0.5f);
				fx.Music.Add(B.Clip("BattleMusic0", 120f));
				fx.Music.Add(B.Clip("BattleMusic1", 120f));

				EffectDemage ed = B.Add<EffectDemage>("EffectDemage", root);
				ed.hitEffectPrefabs = hits;
				ed.explosionEffects = blasts;

				// The mission and the AI (on one object: Mission.TurnOffAI reaches the AIManager beside it). Mission starts
				// before SceneManager, whose restore of a saved battle reads the mission's objective markers.
				GameObject missionGo = B.Obj("Mission", root);
				Mission mission = missionGo.AddComponent<Mission>();
				missionGo.AddComponent<AIManager>();
				mission.Id = n;
				mission.missionName = info.sceneName;
				mission.description = "mission" + n + "Desc";
				mission.ResultScreenPrefab = result;
				mission.basicBonusCost = 100;
				// For mission 3 this pays 300, 450 and 600.
				mission.winMoney = new int[] { 100 * n, 150 * n, 200 * n }; // as SelectMission's reward says
				mission.CutMoveRadius = 1;
				// Each key also yields a title id of key + "Title", for example "TipFlagTitle".
				mission.ToolTips = new[] { Tip("TipBackShoot"), Tip("TipAmmo"), Tip("TipRepair"), Tip("TipBonus"), Tip("TipTeleport"), Tip("TipButton"), Tip("TipFlag") };
				GameObject points = B.Obj("Points", root);
				// Must run before the power plant is built below, because that step reads
				// missionObjectives[0]. Every case adds at least one objective, so index 0 always
				// exists.
				Objectives(n, mission, enemyPoints, caravan, points);

				// The map objects start before SceneManager too: its restore of a saved battle looks up the used buttons and
				// moves the flag.
				// The mine button: a unit stepping on it blows up the mine beside the power plant.
				GameObject buttonGo = At("ActiveButton", root, ButtonCell);
				B.Anim(buttonGo, "ButtonMesh", "button_press", 0.5f);
				ActiveButton button = buttonGo.AddComponent<ActiveButton>();
				button.tileType = ActiveButton.ActiveTileType.explosion;
				button.exlMine = At("Mine", root, MineCell);
				B.Mesh("MineMesh", button.exlMine);
				button.explosion = explosion;
				button.damageRange = 40;
				button.damageCenter = 80;

				// The teleport pair.
				TeleportationManager ta = Teleport("TeleportA", root, TeleportA), tb = Teleport("TeleportB", root, TeleportB);
				// Each teleport points at the other, so both links must be set.
				ta.secondTeleport = tb.gameObject;
				tb.secondTeleport = ta.gameObject;

				// The flag (a tesseract) a unit carries away.
				GameObject flagGo = At("Flag", root, FlagCell);
				FlagManager flag = flagGo.AddComponent<FlagManager>();
				flag.PickedFlagPrefab = pickedFlag;
				flag.YOffset = 1f;
				// Mission 3's point is already on, so the flag switches nothing there. Without a
				// reinforcement the array is empty rather than null.
				flag.RespPointToActive = n == 3 || reinforcement == null ? new RespawnPoint[0] : new[] { reinforcement };
				GameObject tesseract = B.Obj("Tesseract", flagGo);
				B.Anim(tesseract, "TesseractMesh", "Tesseract_dissect", 1.5f);
				tesseract.AddComponent<RandomAnimPlayer>().enabled = false;

				// The two sides.
				SceneManager sm = B.Add<SceneManager>("SceneManager", root);
				sm.ParentOfStaticObjects = decor;
				sm.spawnDelay = 0.8f;
				sm.hasHostage = n == 4;
				sm.factions = new FactionManager[2];
				// f serves as both the array slot and the Faction value: slot 0 holds (Faction)0,
				// named "Player".
				for (int f = 0; f < 2; f++)
				{
					FactionManager fm = new FactionManager();
					fm.FactionId = (Faction)f;
					fm.Name = f == 0 ? "Player" : "Enemy";
					fm.UnitSpawnAnim = spawnAnim;
					fm.AnimationSpeed = 2;
					sm.factions[f] = fm;
				}

				// Buildings: the enemy power plant, the enemy energy station whose shield closes two cells, the player's outpost.
				GameObject plant = Building("PowerPlant", root, BuildingCell, Faction.AI, 150);
				// Only missions 6 and 15 have DestroyBuilding as their first objective, so only
				// there does the plant become its target.
				if (mission.missionObjectives[0].missionObjectiveType == MissionObjectiveTypes.DestroyBuilding)
					mission.missionObjectives[0].buildingsObjects = new[] { plant };
				GameObject station = Building("EnergyStation", root, StationCell, Faction.AI, 50);
				EnergyStation es = station.AddComponent<EnergyStation>();
				// stopTiles and shield grow in step, so entry i of each refers to the same cell.
				// The fields start hidden.
				foreach (Point p in shielded)
				{
					es.stopTiles.Add(tiles[p]);
					GameObject field = At("ForceField", station, p);
					B.Anim(field, "FieldMesh", "force_field_fade", 1f);
					field.SetActive(false);
					es.shield.Add(field);
				}
				Building("Outpost", root, OutpostCell, Faction.User, 150);
				if (n == 4)
					Building("Prison", root, PrisonCell, Faction.AI, 100).GetComponent<Building>().isHostage = true;

				// The enemy's support unit, placed on the map (tag "Unit"), from the second mission on.
				if (n > 1)
				{
					// Placed directly rather than through a RespawnPoint. Parenting it to root
					// below makes it part of the template, so each clone gets its own support, and
					// Instantiate remaps its station reference to the cloned station.
					GameObject support = (GameObject)UnityEngine.Object.Instantiate(enemySupport, CellPos(SupportCell), Quaternion.identity);
					support.name = "EnemySupport";
					// the station's force field guards it until the station is down
					support.GetComponent<Unit>().forceField = true;
					support.GetComponent<Unit>().goEnergyStations = new[] { station };
					support.transform.parent = root.transform;
				}

				// Input: the End Turn and Pause buttons come from the HUD (UIMenuButtons), the windows from here.
				GameObject inputGo = B.Obj("InputManager", root);
				InputManager im = inputGo.AddComponent<InputManager>();
				im.sourceClick = inputGo.AddComponent<AudioSource>();
				im.sourceClick.clip = B.Clip("Click", 0.2f);
				im.endTurnPrefab = banner;
				im.pause = pause;
				im.info = infoScreen;
				// squad[0] throws if a mission has unitsCount 0.
				im.captainResPoint = squad[0];

				// Bonuses: one spawn controller puts a bonus on a free cell and brings it back 3 rounds after it is taken.
				BonusManager bm = B.Add<BonusManager>("BonusManager", root);
				bm.bonusPrefabs = bonuses;
				bm.bonusIcons = bonusIcons;
				SpawnController sc = new SpawnController();
				sc.Type = BonusInfoType.Question;
				sc.SpawRoundDelay = 3;
				bm.SpawnControl.Add(sc);

				// Must come before the PerformanceTest and tutorial setup. Both look up "UI Root"
				// and its Squad object by path and read im.bEnd, all of which are created here.
				Hud(root, im, unitIcon, bullet, iconCell, tipWindow);

				// The developers' panel: its buttons switch animations, units and buildings, the HUD, background, scenery and ground.
				GameObject perf = B.Obj("PerformanceTest", root);
				perf.transform.position = new Vector3(50, 100, -100);
				PerformanceTest pt = perf.AddComponent<PerformanceTest>();
				pt.OffAnimationButtons = B.Button("OffAnimations", perf);
				pt.OffLights = B.Button("OffLights", perf);
				pt.OffUnits = B.Button("OffUnits", perf);
				pt.OffUIs = B.Button("OffUI", perf);
				pt.OffBGs = B.Button("OffBG", perf);
				pt.OffDecor = B.Button("OffDecor", perf);
				pt.OffGroud = B.Button("OffGround", perf);
				pt.UIRoot = root.transform.Find("UI Root").gameObject;
				pt.DecotarionRoot = decor;
				pt.GroundRoot = ground;
				pt.BGRoot = background;

				if (n == 1)
				{
					Tutorial tut = B.Add<Tutorial>("Tutorial", root);
					tut.TextWindowPrefab = textWindow;
					tut.MoveAnimation = moveArrow;
					tut.ShootAnimation = shootArrow;
					tut.HideOtherObjectGUIScreenPrefab = hider;
					// Select (text), move to the arrow, shoot the tank under the arrow, open the captain's info from its
					// icon cell, the captain text once that window is closed, End Turn (the step that turns its collider back on).
					TutorialEvent infoStep = TutorialText("", "", 0.5f), end = TutorialText("", "", 0.5f);
					infoStep.GUIEvents = new[] { GUIStep("TutInfoTitle", "TutInfo", null, false) };
					infoStep.GUIEvents[0].CapitanCell = B.Texture("CaptainCell", root.transform.Find("UI Root/GUICamera/HUD/Squad").gameObject);
					// The same place as the first squad icon slot, (-4, 2 - 0, 0), which is the
					// captain's.
					infoStep.GUIEvents[0].CapitanCell.transform.localPosition = new Vector3(-4, 2, 0);
					end.GUIEvents = new[] { GUIStep("TutEndTurnTitle", "TutEndTurn", im.bEnd, true) };
					end.GUIEvents[0].ContinueAfterEndTurn = true;
					// Six events, run in order. The move arrow points at (4, 3) and the shoot
					// arrow at the tank's landing cell, EnemyCells[0].
					tut.TutorialEvents = new[]
					{
						TutorialText("TutSelectTitle", "TutSelect", 7f),
						TutorialArrow("TutMoveTitle", "TutMove", new Point(4, 3)),
						TutorialArrow("TutShootTitle", "TutShoot", EnemyCells[0]),
						infoStep,
						TutorialText("TutCaptainTitle", "TutCaptain", 0.5f),
						end,
					};
				}
				return root;
			});
		}

		static ToolTip Tip(string key)
		{
			ToolTip t = new ToolTip();
			t.TitleTextId = key + "Title";
			t.TextId = key;
			return t;
		}

		static TutorialEvent TutorialText(string title, string text, float delay)
		{
			TutorialEvent e = new TutorialEvent();
			e.TitleTextId = title;
			e.TextId = text;
			e.DelayShowingText = delay;
			// Each Max is the count that sizes its bonus array, one past the last real value, so
			// these name no real bonus type or parameter.
			e.RespBonusType = BonusInfoType.Max;
			e.RespBonusParam = BonusInfoParam.Max;
			return e;
		}

		// A GUI step: the button blinks (and alone takes taps when blocking) until it is pressed.
		public static GUITutorialEvent GUIStep(string title, string text, UIButtonClick button, bool block)
		{
			GUITutorialEvent e = new GUITutorialEvent();
			e.TitleTextId = title;
			e.TextId = text;
			e.DelayShowingText = 0.5f;
			e.GUIElement = button;
			e.ColorBlink = true;
			e.blockOtherElement = block;
			return e;
		}

		static TutorialEvent TutorialArrow(string title, string text, Point cell)
		{
			TutorialEvent e = TutorialText(title, text, 0.5f);
			// Map cell coordinates, not a world position.
			e.ArrowMapPos = new Vector2(cell.X, cell.Y);
			e.blockOtherCell = true;
			e.HalfTransparentOtherCell = true;
			e.DestroyArrowOnShootEnd = true;
			return e;
		}

		static GameObject Building(string name, GameObject root, Point cell, Faction faction, int health)
		{
			GameObject go = At(name, root, cell);
			go.tag = "Building";
			Building b = go.AddComponent<Building>();
			b.factionId = faction;
			b.health = health;
			// Buildings count as Hill obstacles.
			b.ObstacleKind = ObstacleType.Hill;
			B.Mesh(name + "Mesh", go).transform.localPosition = new Vector3(0, 1, 0);
			return go;
		}

		static TeleportationManager Teleport(string name, GameObject root, Point cell)
		{
			GameObject go = At(name, root, cell);
			TeleportationManager t = go.AddComponent<TeleportationManager>();
			t.teleportationSphere = B.Add<ParticleSystem>("Sphere", go);
			t.teleportationSphere.duration = 1.3f;
			t.teleportSides = B.Obj("Sides", go);
			B.Mesh("SidesMesh", t.teleportSides);
			return t;
		}

		// The mission's objectives, as Localization.txt's "missionN" + "Objective" describes them.
		static void Objectives(int n, Mission mission, List<RespawnPoint> enemies, RespawnPoint caravan, GameObject points)
		{
			List<MissionObjective> list = new List<MissionObjective>();
			// Missions not listed, 1, 2, 13 and 20 among them, fall to KillAll. roundsLimit is set
			// only in the cases that set it here.
			switch (n)
			{
				case 3:
				case 14:
					list.Add(Objective(MissionObjectiveTypes.Survive));
					mission.roundsLimit = 5;
					break;
				case 4:
				case 9:
				case 16:
				case 17:
					MissionObjective reach = Objective(MissionObjectiveTypes.ReachPoint, At("PointA", points, PointCell));
					// Mission 4 has no caravan, so its objective lists no spawn point.
					if (caravan != null)
						reach.unitsRespawn = new[] { caravan };
					list.Add(reach);
					mission.roundsLimit = 10;
					break;
				case 5:
					MissionObjective kill = Objective(MissionObjectiveTypes.KillUnit);
					// enemies[0] is the tank's point, which exists because mission 5 has all three
					// enemies.
					kill.unitsRespawn = new[] { enemies[0] };
					list.Add(kill);
					break;
				case 6:
				case 15:
					list.Add(Objective(MissionObjectiveTypes.DestroyBuilding));
					break;
				case 7:
					list.Add(Objective(MissionObjectiveTypes.KillAll));
					list.Add(Objective(MissionObjectiveTypes.SaveAllUnits));
					break;
				case 8:
					MissionObjective stop = Objective(MissionObjectiveTypes.Caravan, At("PointA", points, PointCell));
					// caravan is never null here, because it is created above whenever n == 8.
					stop.unitsRespawn = new[] { caravan };
					list.Add(stop);
					break;
				case 10:
				case 19:
					// The marker sits on HomeCell (2, 6), the same cell as mission 12's cube
					// point.
					list.Add(Objective(MissionObjectiveTypes.CaptureFlag, At("FlagPoint", points, HomeCell)));
					mission.roundsLimit = 10;
					break;
				case 11:
					list.Add(Objective(MissionObjectiveTypes.SaveAllBuildings));
					break;
				case 12:
					list.Add(Objective(MissionObjectiveTypes.CaptureCube, At("CubePoint", points, HomeCell)));
					mission.roundsLimit = 10;
					break;
				case 18:
					list.Add(Objective(MissionObjectiveTypes.SaveAtLeastOneBuilding));
					break;
				default:
					list.Add(Objective(MissionObjectiveTypes.KillAll));
					break;
			}
			mission.missionObjectives = list.ToArray();
		}

		static MissionObjective Objective(MissionObjectiveTypes type, params GameObject[] points)
		{
			MissionObjective o = new MissionObjective();
			o.missionObjectiveType = type;
			// Empty arrays rather than null, so these fields always hold an array.
			o.unitsRespawn = new RespawnPoint[0];
			o.buildingsObjects = new GameObject[0];
			o.points = points;
			return o;
		}

		// The HUD under the GUI camera: squad icons (UIController), the info bar, End Turn and Pause, the hints button.
		static void Hud(GameObject root, InputManager im, GameObject unitIcon, GameObject bullet, GameObject iconCell, GameObject tipWindow)
		{
			GameObject uiRoot = B.Obj("UI Root", root);
			GameObject guiCam = B.Obj("GUICamera", uiRoot);
			guiCam.transform.position = new Vector3(0, 100, -100);
			GameObject hud = B.Obj("HUD", guiCam);

			UIMenuButtons mb = hud.AddComponent<UIMenuButtons>();
			mb.GUICamera = guiCam;
			mb.EndTurnButton = B.Button("EndTurn", hud);
			mb.PauseButton = B.Button("Pause", hud);
			im.bEnd = mb.EndTurnButton;
			im.bPause = mb.PauseButton;
			im.camera_ = guiCam;

			GameObject squad = B.Obj("Squad", hud);
			UIController ui = B.Add<UIController>("UIController", squad);
			ui.UnitPrefab = unitIcon;
			ui.BulletPrefab = bullet;
			ui.BulletOffsetX = 0.1f;
			ui.CellPrefab = iconCell;
			ui.CellLocalPos = new Vector3(0, 0.5f, 0);
			ui.UnitsPosition = new List<Vector3>();
			// Five icon slots at y 2, 1, 0, -1 and -2, one per squad landing cell.
			for (int i = 0; i < 5; i++)
				ui.UnitsPosition.Add(new Vector3(-4, 2 - i, 0));
			ui.ActiveIcon = B.Texture("ActiveIcon", squad).gameObject;

			GameObject bar = B.Obj("InfoBar", hud);
			UIInfoBar ib = bar.AddComponent<UIInfoBar>();
			ib.CurrentMissionText = B.Label("MissionText", bar);
			ib.CurrentMission = B.Label("MissionNumber", bar);
			ib.TurnNumberText = B.Label("RoundText", bar);
			ib.TurnNumber = B.Label("RoundNumber", bar);
			ib.Money = B.Label("Money", bar);
			ib.DiffucultStart = B.Texture("DifficultyStar", bar);

			GameObject tips = B.Obj("ToolTips", hud);
			ToolTipsController tc = tips.AddComponent<ToolTipsController>();
			tc.ToolTip = B.Button("ToolTip", tips).gameObject;
			tc.ToolTipCount = B.Label("ToolTipCount", tips);
			tc.ToolTipWindowPrefab = tipWindow;
		}
	}
}
