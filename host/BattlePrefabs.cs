// The prefabs a battle uses, with what the Unity inspector would hold: PrefabsLibraryGO (unit prefabs per class, level
// and faction, health bar, hit text, destination markers, AchivePrefab, Versions) and the windows, icons, bonuses and
// effects the battle scene's components point at. Templates built once per Player.Reset.
using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.achivements;
using melritec.unity.cosmo.units;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.Tweening;
using B = CosmoBattles.Host.Build;
using Range = melritec.unity.cosmo.units.Range;

namespace CosmoBattles.Host
{
	/// <summary>
	/// Each public builder hands its construction to B.Cached under a fixed name and returns what
	/// that call gives back. Builders that need other prefabs fetch them first, outside the lambda,
	/// and the lambda captures them.
	/// </summary>
	public static class BattlePrefabs
	{
		/// <summary>
		/// Number of upgrade levels per unit class. It sizes the level arrays in Units and
		/// Portraits, stops the upgrade chain in UnitPrefab, and sets Chief Engineer's goal: 6 * (3
		/// - 1) = 12 upgrades.
		/// </summary>
		public const int Levels = 3;

		// A ParticleSystem on go lasting 'duration' seconds, its particles 'life'.
		static GameObject Particles(GameObject go, float duration, float life)
		{
			// The caller's GameObject gets the system and is returned, so a builder can end with
			// this call (see SpawnAnim).
			ParticleSystem ps = go.AddComponent<ParticleSystem>();
			ps.duration = duration;
			ps.startLifetime = life;
			return go;
		}

		// An effect: a ParticleSystem that lasts 'duration' seconds.
		public static GameObject Effect(string name, float duration = 1f)
		{
			// The key is the name alone, so duration is not part of it. Particle lifetime is
			// always 0.5 here.
			return B.Cached(name, () => Particles(B.Obj(name), duration, 0.5f));
		}

		// ---- units ----

		// Per class: health, damage, move, shoot radius, ammo, move and shoot types (level 0; each level adds 10 %).
		static readonly int[][] stats =
		{
			new int[] { 90, 30, 5, 3, 6 },   // Airplane (scout)
			new int[] { 130, 45, 3, 2, 4 },  // MeleeTank
			new int[] { 100, 40, 3, 4, 4 },  // RangeTank
			new int[] { 110, 35, 4, 3, 5 },  // Fighter
			new int[] { 80, 55, 2, 6, 3 },   // Arta
			new int[] { 110, 0, 4, 0, 0 },   // Support
			new int[] { 120, 35, 0, 4, 8 },  // LaserTuret
			new int[] { 120, 25, 0, 3, 8 },  // GunTuret
			new int[] { 150, 0, 3, 0, 0 },   // Transport
		};

		/// <summary>
		/// Builds the prefab's key. For example, an AI MeleeTank at level 0 gives
		/// "EnemyMeleeTank1", and a player Arta at level 2 gives "Arta3".
		/// </summary>
		static string Name(UnitClassType type, int level, Faction faction)
		{
			return (faction == Faction.AI ? "Enemy" : "") + type + (level + 1);
		}

		public static GameObject UnitPrefab(UnitClassType type, int level, Faction faction)
		{
			string name = Name(type, level, faction);
			// Recursion builds the higher levels first, so level 0 links to 1 and 1 links to 2,
			// and level 2 (Levels - 1) gets null. Classes at or after LaserTuret in enum order
			// (the turrets and Transport) never get an upgrade, because this test depends on that
			// order.
			GameObject next = level + 1 < Levels && type < UnitClassType.LaserTuret ? UnitPrefab(type, level + 1, faction) : null;
			// All classes other than Arta and Fighter resolve to the same "Shell" projectile. The
			// muzzle flash is one "Muzzle" effect shared by every class.
			GameObject rocket = Rocket(type);
			GameObject muzzle = Effect("Muzzle", 0.5f);
			return B.Cached(name, () =>
			{
				GameObject go = B.Obj(name);
				go.tag = "Unit";
				// The stats row is picked by the enum's numeric value, so the table rows must stay
				// in UnitClassType order.
				int[] s = stats[(int)type];
				// Only Support gets the HealUnit subclass, which is what makes the cast further
				// down valid.
				Unit u = type == UnitClassType.Support ? go.AddComponent<HealUnit>() : go.AddComponent<Unit>();
				u.unitType = type;
				u.unitName = type.ToString();
				u.level = level;
				u.factionId = faction;
				// Integer arithmetic truncates the bonus. MeleeTank health at level 2 is 130 + 260
				// / 10 = 156, and its damage at level 1 is 45 + 45 / 10 = 49, not 49.5.
				u.health = s[0] + s[0] * level / 10;
				u.damage = s[1] + s[1] * level / 10;
				u.moveRadius = s[2];
				u.shootRadius = s[3];
				u.ammo = s[4];
				u.rocket = rocket;
				u.rockSpeed = 8f;
				u.nextUpgradeUnit = next;
				// The price grows with the level being left: level 0 to 1 costs 300, level 1 to 2
				// costs 600, and level 2 costs 0 because it has no next unit.
				u.nextUpgradeCost = next != null ? 300 * (level + 1) : 0;
				bool fly = type == UnitClassType.Airplane || type == UnitClassType.Fighter;
				// A move radius of 0 (both turrets) means no movement. Otherwise Airplane and
				// Fighter fly and every other class drives on the ground.
				u.MoveType = s[2] == 0 ? UnitMoveType.None : fly ? UnitMoveType.Fly : UnitMoveType.Ground;
				// Zero damage (Support, Transport) means no shooting. Arta is tested before the
				// fly check, and the remaining shooters follow their move style.
				u.ShootType = s[1] == 0 ? UnitShootType.None : type == UnitClassType.Arta ? UnitShootType.Artillery : fly ? UnitShootType.Fly : UnitShootType.Ground;
				u.ObstacleKind = fly ? ObstacleType.UnitFly : ObstacleType.UnitGround;
				if (type == UnitClassType.Support)
				{
					HealUnit h = (HealUnit)u;
					// Heal per use rises by 5 per level: 20, 25, 30.
					h.addHP = 20 + 5 * level;
					h.sphere = Effect("HealSphere", 1f);
					h.sphereTime = 1f;
				}

				SkinnedMeshRenderer model = B.Add<SkinnedMeshRenderer>("Model", go);
				model.sharedMaterial = B.Mat(name);
				model.localBounds = new Bounds(new Vector3(0, 0.6f, 0), new Vector3(1.6f, 1.2f, 2f));
				B.Mesh("shadow_plane", go);
				B.Obj("flag_pivot", go).transform.localPosition = new Vector3(0, 1.5f, -0.5f);
				GameObject fire = B.Obj("FirePos", go);
				fire.transform.localPosition = new Vector3(0, 1f, 0.9f);

				// Animation clips are passed as name and length pairs.
				B.Anim(go, null, "passive_idle", 2f, "move", 1f, "shoot", 1f, "hit", 0.8f, "active_idle", 2f, "got_powerup", 1f);
				UnitAnimationManager am = go.AddComponent<UnitAnimationManager>();
				am.firePos = fire;
				am.shootExp = muzzle;
				am.shootFrame = 2f;
				Tuning(go, type);
				return go;
			});
		}

		// The class's tuning component (read by Unit and UnitAnimationManager).
		static void Tuning(GameObject go, UnitClassType type)
		{
			// GunTuret reuses the Airplane component and LaserTuret reuses Range. Support and
			// Transport fall through with no tuning component.
			switch (type)
			{
				case UnitClassType.Airplane:
				case UnitClassType.GunTuret:
					Airplane a = go.AddComponent<Airplane>();
					a.engine = B.Obj("engine", go);
					// Four engine particle systems go under one "engine" child.
					for (int i = 0; i < 4; i++)
						B.Add<ParticleSystem>("engine" + i, a.engine);
					a.TimeMove = 0.4f; a.SpeedMove = 4f; a.SizeMove = 0.6f;
					a.TimeSmallMove = 0.3f; a.SpeedSmallMove = 3f; a.SizeSmallMove = 0.4f;
					a.TimeStop = 0.2f; a.SpeedStop = 1f; a.SizeStop = 0.3f;
					a.TimeSmallStop = 0.1f; a.SpeedSmallStop = 1f; a.SizeSmallStop = 0.2f;
					a.bulletCount = 3;
					a.bulletShootTime = 0.1f;
					break;
				case UnitClassType.RangeTank:
				case UnitClassType.LaserTuret:
					go.AddComponent<Range>();
					break;
				case UnitClassType.Fighter:
					go.AddComponent<Fighter>().fighterL = Effect("FighterTrail", 0.5f);
					break;
				case UnitClassType.MeleeTank:
					go.AddComponent<Heavy>().heavyShoot = Effect("HeavyShoot", 1f);
					break;
				case UnitClassType.Arta:
					Art art = go.AddComponent<Art>();
					art.minRocketShoot = 2;
					art.maxRocketShoot = 4;
					break;
			}
		}

		// The class's projectile: artillery rockets fly by PathGenerator, a fighter's shot is a particle stream.
		static GameObject Rocket(UnitClassType type)
		{
			// Because the key is the name, the Shell builder runs with whichever non-Arta,
			// non-Fighter type comes first. Neither branch below applies to it, so the result is
			// the same: a mesh renderer with its material and nothing else.
			string name = type == UnitClassType.Arta ? "ArtRocket" : type == UnitClassType.Fighter ? "FighterShot" : "Shell";
			return B.Cached(name, () =>
			{
				GameObject go = B.Obj(name);
				go.AddComponent<MeshRenderer>().sharedMaterial = B.Mat(name);
				if (type == UnitClassType.Arta)
				{
					// Only artillery rockets get a PathGenerator, a body mesh and a child blast
					// effect.
					go.AddComponent<PathGenerator>();
					B.Mesh("Body", go);
					Particles(B.Obj("Blast", go), 0.5f, 0.3f);
				}
				else if (type == UnitClassType.Fighter)
					Particles(go, 0.5f, 0.3f);
				return go;
			});
		}

		/// <summary>
		/// These six classes exist for both factions. Turrets and Transport are added further down
		/// for the AI side only.
		/// </summary>
		static readonly UnitClassType[] playerTypes = { UnitClassType.Airplane, UnitClassType.MeleeTank, UnitClassType.RangeTank, UnitClassType.Fighter, UnitClassType.Arta, UnitClassType.Support };

		/// <summary>
		/// Builds one array entry per level, indexed by level. Through UnitPrefab's recursion,
		/// entry 0 already links to entries 1 and 2.
		/// </summary>
		static GameObject[] Units(UnitClassType type, Faction faction)
		{
			GameObject[] list = new GameObject[Levels];
			for (int l = 0; l < Levels; l++)
				list[l] = UnitPrefab(type, l, faction);
			return list;
		}

		static Texture[] Portraits(UnitClassType type)
		{
			Texture[] list = new Texture[Levels];
			for (int l = 0; l < Levels; l++)
				list[l] = B.Tex(type + "BG" + (l + 1));
			return list;
		}

		// ---- PrefabsLibraryGO ----

		public static GameObject PrefabsLibrary()
		{
			// The player dictionary never gets LaserTuret, GunTuret or Transport keys, so reading
			// those from it would throw.
			Dictionary<UnitClassType, GameObject[]> own = new Dictionary<UnitClassType, GameObject[]>(), enemy = new Dictionary<UnitClassType, GameObject[]>();
			foreach (UnitClassType t in playerTypes)
			{
				own[t] = Units(t, Faction.User);
				enemy[t] = Units(t, Faction.AI);
			}
			foreach (UnitClassType t in new[] { UnitClassType.LaserTuret, UnitClassType.GunTuret, UnitClassType.Transport })
				enemy[t] = Units(t, Faction.AI);
			GameObject healthBar = HealthBar(), hitText = HitText(), achive = AchivePrefab(), versions = VersionsPrefab();
			GameObject destination = Effect("fxDestination"), enemyDestination = Effect("fxEnemyDestination");
			// Every dependency is built above before the cached lambda runs, and the lambda only
			// wires those references in.
			return B.Cached("PrefabsLibraryGO", () =>
			{
				GameObject go = B.Obj("PrefabsLibraryGO");
				PrefabsLibrary p = go.AddComponent<PrefabsLibrary>();
				p.healthBarPrefab = healthBar;
				p.HitAnimationPrefab = hitText;
				p.fxDestination = destination;
				p.fxEnemyDestination = enemyDestination;
				p.AchivePrefab = achive;
				p.Versions = versions;
				// An empty Fonts array rather than null.
				p.Fonts = new UIFont[0];
				p.scoutPrefabs = own[UnitClassType.Airplane];
				p.heavyPrefabs = own[UnitClassType.MeleeTank];
				p.rangePrefabs = own[UnitClassType.RangeTank];
				p.shturmPrefabs = own[UnitClassType.Fighter];
				p.artileryPrefabs = own[UnitClassType.Arta];
				p.supportPrefabs = own[UnitClassType.Support];
				p.scoutEnemyPrefabs = enemy[UnitClassType.Airplane];
				p.heavyEnemyPrefabs = enemy[UnitClassType.MeleeTank];
				p.rangeEnemyPrefabs = enemy[UnitClassType.RangeTank];
				p.shturmEnemyPrefabs = enemy[UnitClassType.Fighter];
				p.artileryEnemyPrefabs = enemy[UnitClassType.Arta];
				p.supportEnemyPrefabs = enemy[UnitClassType.Support];
				p.laserTuretEnemyPrefabs = enemy[UnitClassType.LaserTuret];
				p.gunTuretEnemyPrefabs = enemy[UnitClassType.GunTuret];
				p.transportEnemyPrefabs = enemy[UnitClassType.Transport];
				p.scoutBG = Portraits(UnitClassType.Airplane);
				p.heavyBG = Portraits(UnitClassType.MeleeTank);
				p.rangeBG = Portraits(UnitClassType.RangeTank);
				p.shturmBG = Portraits(UnitClassType.Fighter);
				p.artileryBG = Portraits(UnitClassType.Arta);
				p.supportBG = Portraits(UnitClassType.Support);
				return go;
			});
		}

		// The test version: TestVesrion on, 5 of the 20 missions open; nothing lifts it.
		static GameObject VersionsPrefab()
		{
			return B.Cached("Versions", () =>
			{
				GameObject go = B.Obj("Versions");
				Versions v = go.AddComponent<Versions>();
				v.TestVesrion = true;
				v.MissionsOpen = 5;
				return go;
			});
		}

		// Health bar: child 0 the health left (full width 1.6), child 1 the part a shot would take off.
		static GameObject HealthBar()
		{
			return B.Cached("HealthBar", () =>
			{
				GameObject go = B.Obj("HealthBar");
				go.AddComponent<HealthBarController>();
				Transform health = B.Texture("Health", go).transform;
				// Both bars are shifted left by half the full width (1.6).
				health.localPosition = new Vector3(-0.8f, 0, 0);
				health.localScale = new Vector3(1.6f, 0.15f, 1);
				Transform damage = B.Texture("PossibleDamage", go).transform;
				damage.localPosition = new Vector3(-0.8f, 0, -0.01f);
				// The possible-damage strip starts at zero width, so it shows nothing until it is
				// resized. Its small z offset separates it from the health strip.
				damage.localScale = new Vector3(0, 0.15f, 1);
				return go;
			});
		}

		// Text popping up over an object: child 0 holds the label.
		static GameObject HitText()
		{
			return B.Cached("HitAnimation", () =>
			{
				GameObject go = B.Obj("HitAnimation");
				go.AddComponent<HitAnimationText>();
				B.Label("PopUpText", go);
				return go;
			});
		}

		// ---- achievements ----

		// The 20 achievements in Achivement's order (names "Achive" + index), their goals and bonus percents. Chief Engineer
		// (8) counts upgrades: the six squad classes each raised to the top level.
		static readonly int[] achiveGoals = { 1, 50, 150, 10, 5, 10, 10, 1, 6 * (Levels - 1), 5, 3, 10, 1, 5, 3, 1, 1, 10000, 10, 3 };

		public static GameObject AchivePrefab()
		{
			GameObject window = AchiveWindow();
			return B.Cached("AchivePrefab", () =>
			{
				GameObject go = B.Obj("AchivePrefab");
				Achivement a = go.AddComponent<Achivement>();
				a.achiveWindow = window;
				// The loop follows achiveGoals, so allAchivements and currentAchiveValue grow in
				// step and stay index-aligned, with every progress value starting at 0.
				for (int i = 0; i < achiveGoals.Length; i++)
				{
					AchivementType t = B.Add<AchivementType>("Achive" + i, go);
					t.achivementName = "Achive" + i;
					t.reachValue = achiveGoals[i];
					// The bonus percent is 1, 2 and 3 for the first three achievements and 2 for
					// every other one.
					t.achiveValue = i < 3 ? 1f + i : 2f;
					t.texture = B.Tex("Achive" + i);
					a.allAchivements.Add(t);
					a.currentAchiveValue.Add(0);
					// The first three achievements are the ones that count kills.
					if (i < 3)
						a.killedUnitAchivement.Add(t);
					if (i == 8)
						a.allUnitsUpgrade.Add(t); // ChooseUnits counts upgrades while [0] is not open
				}
				return go;
			});
		}

		// The window that slides in when an achievement is reached (AchivementManager + AchiveAnimation).
		static GameObject AchiveWindow()
		{
			return B.Cached("AchiveWindow", () =>
			{
				GameObject go = B.Obj("AchiveWindow");
				AchivementManager m = go.AddComponent<AchivementManager>();
				AchiveAnimation an = go.AddComponent<AchiveAnimation>();
				GameObject panel = B.Obj("Panel", go);
				panel.AddComponent<UIPanel>();
				m.icon = B.Texture("Icon", panel);
				m.name_ = B.Label("AchiveName", panel);
				m.achivementValue = B.Label("AchiveDescription", panel);
				m.Reach = B.Label("Reached", panel);
				m.textShader = Shader.Find("Unlit/Transparent Colored");
				an.leftSide = B.Obj("LeftSide", panel);
				an.blackIcon = B.Texture("BlackIcon", an.leftSide);
				return go;
			});
		}

		// ---- battle windows and HUD parts ----

		// The squad icon (UIController.UnitPrefab), see UnitView.
		public static GameObject UnitIcon()
		{
			return B.Cached("UnitIcon", () =>
			{
				GameObject go = B.Obj("UnitIcon");
				go.AddComponent<BoxCollider>();
				go.AddComponent<UIButtonClick>();
				UnitView v = go.AddComponent<UnitView>();
				v.BG = B.Texture("BG", go).gameObject;
				v.BlueHealtBar = B.Texture("BlueHealtBar", go).gameObject;
				v.healtBarText = B.Label("HealthPercent", go);
				v.BulletCountText = B.Label("BulletCount", go);
				// A marker for the first bullet position on the icon.
				B.Obj("bullet_0", go).transform.localPosition = new Vector3(-0.25f, -0.4f, 0);
				return go;
			});
		}

		// The "your turn" / "enemy turn" banner: its child holds EndTurnerController and the tween whose end removes it.
		public static GameObject EndTurnBanner()
		{
			return B.Cached("EndTurn", () =>
			{
				GameObject go = B.Obj("EndTurnBanner");
				GameObject inner = B.Obj("Banner", go);
				// The banner slides in from x = -10 to 0 over 0.3 s.
				TweenPosition tin = inner.AddComponent<TweenPosition>();
				tin.from = new Vector3(-10, 0, 0);
				tin.to = Vector3.zero;
				tin.duration = 0.3f;
				// A second tween on the same child waits 1.2 s, then slides the banner out to x =
				// +10 over 0.3 s.
				TweenPosition tout = inner.AddComponent<TweenPosition>();
				tout.from = Vector3.zero;
				tout.to = new Vector3(10, 0, 0);
				tout.delay = 1.2f;
				tout.duration = 0.3f;
				EndTurnerController c = inner.AddComponent<EndTurnerController>();
				c.Text = B.Label("RoundText", inner);
				c.Turn = B.Add<UISprite>("Turn", inner);
				c.LeftBG = B.Add<UISprite>("LeftBG", inner);
				c.RightBG = B.Add<UISprite>("RightBG", inner);
				return go;
			});
		}

		public static GameObject PauseScreen()
		{
			return B.Cached("PauseScreen", () =>
			{
				GameObject go = B.Obj("PauseScreen");
				PauseScreen p = go.AddComponent<PauseScreen>();
				p.mission = B.Button("Missions", go);
				p.continueB = B.Button("Continue", go);
				p.restartB = B.Button("Restart", go);
				p.pauseTitle = B.Add<UISprite>("Title", go);
				p.missionName = B.Label("MissionName", go);
				p.missionObjective = B.Label("Objective", go);
				p.missionObjectiveTitle = B.Label("ObjectivesTitle", go);
				p.missionDescription = B.Label("Description", go);
				p.missionDescriptionTitle = B.Label("DescriptionTitle", go);
				p.money = B.Label("Money", go);
				p.ParentPanel = B.Add<UIPanel>("Panel", go);
				// The done/failed marks are prefabs of their own (clones of an inactive child would stay hidden).
				p.status.Add(B.Picture("Done"));
				p.status.Add(B.Picture("Failed"));
				return go;
			});
		}

		public static GameObject ResultScreen()
		{
			return B.Cached("ResultScreen", () =>
			{
				GameObject go = B.Obj("ResultScreen");
				go.AddComponent<AudioSource>();
				ResultScreen r = go.AddComponent<ResultScreen>();
				r.mission = B.Button("Missions", go);
				r.replay = B.Button("Replay", go);
				r.next = B.Button("Next", go);
				r.nextNotActive = B.Texture("NextInactive", go).gameObject;
				r.result = B.Add<UISprite>("Result", go);
				r.tLabel = B.Label("Objective", go);
				r.endReason = B.Label("EndReason", go);
				r.complete = B.Picture("Complete");
				r.notComplete = B.Picture("NotComplete");
				r.stat = B.Label("Stat", go);
				r.statV = B.Label("StatValue", go);
				// Lit and unlit stars are added in pairs, so index i in both lists refers to the
				// same star.
				for (int i = 0; i < 3; i++)
				{
					r.activeStarList.Add(B.Texture("Star" + i, go).gameObject);
					r.nActiveStarList.Add(B.Texture("NoStar" + i, go).gameObject);
				}
				r.winClip = B.Clip("Win", 3f);
				r.loseClip = B.Clip("Lose", 3f);
				r.versionToolTip = B.Obj("VersionToolTip", go);
				// The version notice starts hidden.
				r.versionToolTip.SetActive(false);
				return go;
			});
		}

		// The unit info window (InputManager.info) with its parameter lines and the bonuses on sale.
		public static GameObject UnitInfoScreen()
		{
			return B.Cached("UnitsInfoScreen", () =>
			{
				GameObject go = B.Obj("UnitsInfoScreen");
				UnitsInfoScreen s = go.AddComponent<UnitsInfoScreen>();
				s.unitName = B.Add<UISprite>("UnitName", go);
				s.description = B.Label("Description", go);
				s.money = B.Label("Money", go);
				// Five name/value label pairs for the unit's parameters, matched by index.
				s.paramNames = new UILabel[5];
				s.paramValues = new UILabel[5];
				for (int i = 0; i < 5; i++)
				{
					s.paramNames[i] = B.Label("Param" + i, go);
					s.paramValues[i] = B.Label("Value" + i, go);
				}
				// The order of this array sets both the buttons' indices and the order of
				// BonusCells.
				BonusInfoParam[] sale = { BonusInfoParam.Heal, BonusInfoParam.Reload, BonusInfoParam.DoubleDamage };
				s.BonusCells = new UICellBonus[sale.Length];
				for (int i = 0; i < sale.Length; i++)
				{
					UIButtonClick b = B.Button("Buy" + sale[i], go, i);
					// Each sale button carries its own bonus type and cost label.
					UICellBonus c = b.gameObject.AddComponent<UICellBonus>();
					c.BonusType = sale[i];
					c.Cost = B.Label("Cost", b.gameObject);
					s.BonusCells[i] = c;
				}
				s.CloseButton = B.Button("Close", go);
				return go;
			});
		}

		// The mission hints window (ToolTipsController.ToolTipWindowPrefab).
		public static GameObject TipWindow()
		{
			return B.Cached("TipWindow", () =>
			{
				GameObject go = B.Obj("TipWindow");
				ToolTipWindow w = go.AddComponent<ToolTipWindow>();
				w.ButtonClose = B.Button("CloseTip", go);
				w.ButtonNext = B.Button("NextTip", go);
				w.ButtonPrevious = B.Button("PreviousTip", go);
				w.TitleText = B.Label("TipTitle", go);
				w.Text = B.Label("TipText", go);
				w.TipCountText = B.Label("TipCount", go);
				w.NextText = B.Label("NextText", go);
				w.PreviousText = B.Label("PreviousText", go);
				w.ActiveTexture = B.Tex("TipButtonActive");
				w.PictureBorder = B.Texture("PictureBorder", go);
				w.Picture = B.Texture("Picture", go);
				return go;
			});
		}

		// The tutorial's arrows over a cell: child 0 plays "arrow_idle".
		public static GameObject Arrow(string name)
		{
			return B.Cached(name, () =>
			{
				GameObject go = B.Obj(name);
				// The arrow mesh sits on a child so the root can be placed over a cell.
				B.Anim(B.Obj("Arrow", go), "ArrowMesh", "arrow_idle", 1f);
				return go;
			});
		}

		// The puff a spawned unit rises from (FactionManager.UnitSpawnAnim).
		public static GameObject SpawnAnim()
		{
			return B.Cached("UnitSpawnAnim", () =>
			{
				GameObject go = B.Obj("UnitSpawnAnim");
				B.Anim(go, null, "pickup_001", 1f);
				// Particles returns the same object, so the animated puff also emits particles for
				// 1 s.
				return Particles(go, 1f, 0.5f);
			});
		}

		// Map bonus crates by BonusInfoType ("?" and "!"), each with its pickup animation.
		public static GameObject[] BonusPrefabs()
		{
			// There is one crate per BonusInfoType value below Max, indexed by that value.
			GameObject[] list = new GameObject[(int)BonusInfoType.Max];
			for (int i = 0; i < list.Length; i++)
			{
				// The name is declared inside the loop body, so each lambda captures its own copy
				// even if it runs later.
				string name = "Bonus" + (BonusInfoType)i;
				list[i] = B.Cached(name, () =>
				{
					GameObject go = B.Obj(name);
					go.AddComponent<Bonus>();
					B.Anim(go, "Crate", "Bonus_idle", 2f, "Pickup_pickup", 0.5f);
					return go;
				});
			}
			return list;
		}

		// Icons over a unit that took a bonus, one per BonusInfoParam.
		public static GameObject[] BonusIcons()
		{
			GameObject[] list = new GameObject[(int)BonusInfoParam.Max];
			for (int i = 0; i < list.Length; i++)
			{
				// Like the crate name above, the type is a per-iteration copy, so each icon's
				// BonusInfo gets its own type.
				BonusInfoParam type = (BonusInfoParam)i;
				list[i] = B.Cached("Icon" + type, () =>
				{
					// The texture is created with no parent, so the icon is a root object of its
					// own.
					UITexture t = B.Texture("Icon" + type, null);
					t.gameObject.AddComponent<BonusInfo>().Type = type;
					return t.gameObject;
				});
			}
			return list;
		}

		// The flag a carrier holds (FlagManager.PickedFlagPrefab).
		public static GameObject PickedFlag()
		{
			return B.Cached("PickedFlag", () =>
			{
				GameObject go = B.Obj("PickedFlag");
				B.Mesh("FlagMesh", go);
				return go;
			});
		}
	}
}
