// The menu scenes (StartScene, SelectMission, ChooseUnitsScene, Achivement) and the prefabs they use:
// the objects, components and field values that the inspector would hold, as templates built once per Player.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.achivements;
using melritec.unity.cosmo.chooseUnitsScene;
using melritec.unity.NGUI.Interaction;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;
using B = CosmoBattles.Host.Build;

namespace CosmoBattles.Host
{
	/// <summary>
	/// Builds the menu scenes as templates and wires each scene's root script to the shared pieces
	/// it uses: game settings, music, level loader, the Options and hint windows, placeholder
	/// pictures and the PrefabsLibrary. Each scene method first gets those shared templates, so any
	/// that need building are built before its own B.Prefab call starts; the root it then builds
	/// only holds references to them. The shared templates come from Build.Cached, so they are
	/// built once and rebuilt only after Player.Reset destroyed them. The scene roots are not
	/// cached here, so each call builds a new one.
	/// </summary>
	public static class Menus
	{
		/// <summary>
		/// No field holds this, so every read asks BattlePrefabs again and gets whatever library
		/// template is current after a reset.
		/// </summary>
		static PrefabsLibrary Library
		{
			get { return BattlePrefabs.PrefabsLibrary().GetComponent<PrefabsLibrary>(); }
		}

		public static GameObject GameSettingsGO()
		{
			return B.Cached<GameSettings>("GameSettingsGO");
		}

		public static GameObject MusicPrefab()
		{
			// The 180 s MenuMusic clip is a blank placeholder, and loop keeps the source repeating
			// it.
			return B.Cached("MusicPrefab", () =>
			{
				GameObject go = B.Obj("MusicPrefab");
				AudioSource a = go.AddComponent<AudioSource>();
				a.clip = B.Clip("MenuMusic", 180f);
				a.loop = true;
				go.AddComponent<Music>();
				return go;
			});
		}

		public static GameObject LevelLoaderPrefab()
		{
			return B.Cached<LevelLoader>("LevelLoaderPrefab");
		}

		// A slider with its thumb and foreground (checkbox textures and colliders are switched by OptionsWindows).
		static UISlider Slider(string name, GameObject parent)
		{
			// Both the bar and its thumb get a BoxCollider, so a tap on either one reaches the
			// slider. The thumb and foreground are child textures given to UISlider by their
			// transforms.
			UISlider s = B.Add<UISlider>(name, parent);
			s.gameObject.AddComponent<BoxCollider>();
			UITexture thumb = B.Texture("Thumb", s.gameObject);
			thumb.gameObject.AddComponent<BoxCollider>();
			s.thumb = thumb.transform;
			s.foreground = B.Texture("Foreground", s.gameObject).transform;
			return s;
		}

		// The Options window (StartScene.settings).
		public static GameObject OptionsWindow()
		{
			return B.Cached("OptionsWindow", () =>
			{
				GameObject go = B.Obj("OptionsWindow");
				// This source holds the 0.2 s Click placeholder.
				go.AddComponent<AudioSource>().clip = B.Clip("Click", 0.2f);
				OptionsWindows w = go.AddComponent<OptionsWindows>();
				// Music and sound check boxes carry params 10 and 11, while Vibration keeps the
				// default 0.
				w.musicCheckbox = B.Button("MusicCheckbox", go, 10).GetComponent<UITexture>();
				w.soundCheckbox = B.Button("SoundCheckbox", go, 11).GetComponent<UITexture>();
				w.box = B.Button("Vibration", go).GetComponent<UITexture>();
				w.musicCheckboxOn = B.Tex("MusicOn");
				w.musicCheckboxOff = B.Tex("MusicOff");
				w.soundCheckboxOn = B.Tex("SoundOn");
				w.soundCheckboxOff = B.Tex("SoundOff");
				w.boxOn = B.Tex("VibrationOn");
				w.boxOff = B.Tex("VibrationOff");
				w.musicSlide = Slider("MusicSlider", go);
				w.soundSilde = Slider("SoundSlider", go);
				w.title = B.Add<UISprite>("Title", go);
				w.LeftMusic = B.Texture("LeftMusic", go);
				w.LeftSound = B.Texture("LeftSound", go);
				w.close = B.Button("Close", go);
				// The order here sets each texture's index in musicSliderList: BarOn is 0 and
				// LeftOff is 5.
				foreach (string t in new string[] { "BarOn", "ThumbOn", "BarOff", "ThumbOff", "LeftOn", "LeftOff" })
					w.musicSliderList.Add(B.Tex(t));
				// There is one button per Languages name, in declaration order, and its param is
				// its index. For example, the third name gets param 2, a "<name>Name" label
				// showing the name and a "<name>Chosen" texture. LanguageClick, names and actives
				// therefore stay aligned by index.
				string[] languages = Enum.GetNames(typeof(LocalizationManager.Languages));
				for (int i = 0; i < languages.Length; i++)
				{
					UIButtonClick b = B.Button(languages[i], go, i);
					w.LanguageClick.Add(b);
					w.names.Add(B.Label(languages[i] + "Name", b.gameObject, languages[i]));
					w.actives.Add(B.Texture(languages[i] + "Chosen", b.gameObject).gameObject);
				}
				// The labels list holds music, sound and effect, in that order.
				w.labels.Add(B.Label("MusicLabel", go));
				w.labels.Add(B.Label("SoundLabel", go));
				w.labels.Add(B.Label("EffectLabel", go));
				return go;
			});
		}

		public static GameObject StartScene()
		{
			// These are fetched before B.Prefab, so any that need building are built before the
			// scene's own template starts.
			GameObject settings = GameSettingsGO(), music = MusicPrefab(), loader = LevelLoaderPrefab(), options = OptionsWindow();
			GameObject library = BattlePrefabs.PrefabsLibrary();
			// AchivePrefab is read from the current library template, not built here.
			GameObject achive = Library.AchivePrefab;
			return B.Prefab(() =>
			{
				GameObject root = B.Obj("StartScene");
				StartScene s = root.AddComponent<StartScene>();
				SizeStartScene size = root.AddComponent<SizeStartScene>();
				s.settingsPrefab = settings;
				s.prefabsLibraryPrefab = library;
				s.MusicPrefab = music;
				s.LevelLoaderPrefab = loader;
				s.AchivePrefab = achive;
				s.settings = options;
				// The menu, the buy panel and the text holder all hang under this one UI Root.
				s.parent = B.Obj("UI Root", root);
				GameObject menu = B.Obj("Menu", s.parent);
				menu.AddComponent<UIAnchor>();
				size.menu = menu;
				s.Play = B.Button("Play", menu);
				s.Continue = B.Button("Continue", menu);
				s.Achivements = B.Button("Achievements", menu);
				s.Settings = B.Button("Settings", menu);
				s.HelpB = B.Button("Help", menu);
				s.Exit = B.Button("Exit", menu);
				s.DeletAllUpgrades = B.Button("DeleteUpgrades", menu);
				s.DeleteAllStars = B.Button("DeleteStars", menu);
				s.GivedMoney = B.Button("GiveMoney", menu);
				s.GiveAllStart = B.Button("GiveStars", menu);
				// The panel is inactive in the template, so every clone starts with it hidden and
				// its Buy button inactive until something switches the panel on.
				GameObject buy = B.Obj("BuyPanel", s.parent);
				buy.SetActive(false);
				s.BuyButton = B.Button("Buy", buy);
				size.text = B.Obj("Text", s.parent);
				size.text.AddComponent<UIAnchor>();
				return root;
			});
		}

		// The hint window shown over the map for a locked mission (TutorialTextWindow).
		public static GameObject ToolTipWindow()
		{
			// The OK button serves twice: the window gets its object and also its UITexture.
			return B.Cached("ToolTipWindow", () =>
			{
				GameObject go = B.Obj("ToolTipWindow");
				TutorialTextWindow w = go.AddComponent<TutorialTextWindow>();
				UIButtonClick ok = B.Button("OK", go);
				w.OkButton = ok.gameObject;
				w.ButtonClose = ok.GetComponent<UITexture>();
				w.Title = B.Add<UISprite>("Title", go);
				w.TitleText = B.Label("TitleText", go);
				w.Text = B.Label("Text", go);
				return go;
			});
		}

		public static GameObject SelectMission()
		{
			GameObject settings = GameSettingsGO(), music = MusicPrefab(), library = BattlePrefabs.PrefabsLibrary(), tip = ToolTipWindow();
			// The version hint is an empty cached object with no components.
			GameObject versionTip = B.Cached("VersionToolTip", () => B.Obj("VersionToolTip"));
			GameObject starOn = B.Picture("StarOn"), starOff = B.Picture("StarOff");
			return B.Prefab(() =>
			{
				GameObject root = B.Obj("SelectMission");
				// The camera sits at z -10, the same spot the choose-units camera uses.
				B.MainCamera("Camera", root, new Vector3(0, 0, -10));
				SelectMission_Demo s = root.AddComponent<SelectMission_Demo>();
				s.settingsPrefab = settings;
				s.prefabsLibraryPrefab = library;
				s.MusicPrefab = music;
				s.toolTipWindow = tip;
				s.versionToolTip = versionTip;
				s.activeStar = starOn;
				s.notActStar = starOff;
				s.parent = B.Obj("UI Root", root);
				s.UIRootParent = s.parent.AddComponent<UIRoot>();
				s.Back = B.Button("Back", s.parent);
				s.screenInfo = B.Label("ScreenInfo", s.parent);
				s.infoWindow = B.Obj("InfoWindow", s.parent);
				s.sidePositions.Add(B.Obj("SideRight", s.parent));
				s.sidePositions.Add(B.Obj("SideLeft", s.parent));

				// The map of missions, seen through the map camera; a tap on its "Borders" closes the mission panel.
				s.mapCamera = B.Add<UIViewport>("MapCamera", s.parent);
				GameObject borders = B.Obj("Borders", s.mapCamera.gameObject);
				// The collider is 20×20×1 and is placed by world position after parenting, so its
				// centre stays at (5,5,10) wherever the map camera object sits.
				borders.AddComponent<BoxCollider>().size = new Vector3(20, 20, 1);
				borders.transform.position = new Vector3(5, 5, 10);
				s.selectionRam = B.Obj("SelectionFrame", s.mapCamera.gameObject);
				// There are 20 mission buttons. Button i is named Mission(i+1) and carries param
				// i, so Mission1 has param 0.
				for (int i = 0; i < 20; i++)
				{
					UIButtonClick b = B.Button("Mission" + (i + 1), s.mapCamera.gameObject, i);
					s.Mission.Add(b);
					MissionBlock m = b.gameObject.AddComponent<MissionBlock>();
					m.icon = B.Obj("Icon", b.gameObject);
					m.missionClose = B.Texture("Closed", b.gameObject);
					m.star = B.Texture("Star", b.gameObject);
					m.mission = B.Label("Number", b.gameObject, (i + 1).ToString());
					// Number and Shadow show the same text, one over the other.
					m.black = B.Label("Shadow", b.gameObject, (i + 1).ToString());
					m.number = B.Label("StarsNeeded", b.gameObject);
					m.x = B.Label("X", b.gameObject, "x");
					m.activeIcon = B.Obj("Open", b.gameObject);
					// Each locked-mission button is named with its number and starts inactive.
					m.passiveIcon = B.Button("Locked" + (i + 1), b.gameObject);
					m.passiveIcon.gameObject.SetActive(false);
					// The rewards grow with the mission number. For example, Mission3 (i = 2) gets
					// 300, 450 and 600.
					m.reward = new int[] { 100 * (i + 1), 150 * (i + 1), 200 * (i + 1) };
				}

				s.leftMenu = B.Obj("LeftMenu", s.parent);
				s.allStars = B.Label("AllStars", s.leftMenu);
				s.info = B.Button("Info", s.leftMenu);

				// The mission panel: texts, difficulty buttons, Next.
				s.mainMenu = B.Obj("MissionPanel", s.parent);
				s.mainMenu.AddComponent<UIRoot>();
				s.missionName = B.Label("MissionName", s.mainMenu);
				s.missionObjectiveTitle = B.Label("ObjectiveTitle", s.mainMenu);
				s.missionObjective = B.Label("MissionObjective", s.mainMenu);
				s.missionDesriptionTitle = B.Label("DescriptionTitle", s.mainMenu);
				s.missionDescription = B.Label("MissionDescription", s.mainMenu);
				s.rewardKey = B.Label("RewardTitle", s.mainMenu);
				s.rewardValue = B.Label("Reward", s.mainMenu);
				s.selectLevel = B.Texture("SelectedDifficulty", s.mainMenu);
				// The difficulty buttons carry params 0 to 2. difListOff, difListLabel,
				// diffListStars and activeLevel all get one entry per level in the same order, so
				// index k means the same difficulty in each.
				string[] levels = { "Easy", "Normal", "Hard" };
				for (int i = 0; i < 3; i++)
				{
					s.difListOff.Add(B.Button(levels[i], s.mainMenu, i));
					s.difListLabel.Add(B.Label(levels[i] + "Label", s.mainMenu));
					s.diffListStars.Add(B.Texture(levels[i] + "Stars", s.mainMenu));
					s.activeLevel.Add(B.Tex(levels[i] + "Selected"));
				}
				s.Next = B.Button("Next", s.mainMenu);
				return root;
			});
		}

		// A placeholder picture taking taps; the unit icon also holds its ChooseUnitCell.
		static UITexture Place(string name, bool cell = false)
		{
			// The cache key is "ChooseUnitCell" whenever cell is true, whatever the name. So
			// Place("UnitIcon", true) is cached under that key while the object itself is named
			// UnitIcon, and a second cell call with another name would return that same UnitIcon.
			return B.Cached(cell ? "ChooseUnitCell" : name, () =>
			{
				UITexture t = B.Texture(name, null);
				t.gameObject.AddComponent<BoxCollider>();
				if (cell)
					t.gameObject.AddComponent<ChooseUnitCell>();
				return t.gameObject;
			}).GetComponent<UITexture>();
		}

		// One line of the unit's parameters: its name and 8 boxes.
		public static GameObject UnitInfoLine()
		{
			// The eight boxes are named Box0 to Box7 in paramBox order. The four materials are
			// blank placeholders distinguished only by name.
			return B.Cached("UnitInfoLine", () =>
			{
				GameObject go = B.Obj("UnitInfoLine");
				UnitInfoLine l = go.AddComponent<UnitInfoLine>();
				l.paramName = B.Label("ParamName", go);
				l.paramBox = new UITexture[8];
				for (int i = 0; i < 8; i++)
					l.paramBox[i] = B.Texture("Box" + i, go);
				l.blueBox = B.Mat("BlueBox");
				l.nonactiveBox = B.Mat("NonActiveBox");
				l.greenBox = B.Mat("GreenBox");
				l.greyBox = B.Mat("GreyBox");
				return go;
			});
		}

		// The choose-units screen. One camera looks down +z: the 6 unit models at Vehicles3D.unitVehiclesPos, each
		// inside a PositionInArray box named after its type; in front of them the bar of slots (menu, NGUI scale).
		public static GameObject ChooseUnitsScene()
		{
			GameObject settings = GameSettingsGO(), library = BattlePrefabs.PrefabsLibrary(), achive = Library.AchivePrefab;
			UITexture slot = Place("Slot"), captainSlot = Place("CaptainSlot"), closedSlot = Place("ClosedSlot");
			GameObject infoLine = UnitInfoLine();
			GameObject test = B.Cached("TestAchivement", () => B.Obj("TestAchivement"));
			GameObject icon = Place("UnitIcon", true).gameObject;
			// The grade count follows scoutPrefabs but is at least 1. An empty array still gives
			// one Grade1 texture, and three prefabs give Grade1 to Grade3.
			int levels = Math.Max(1, Library.scoutPrefabs.Length);
			GameObject tip = ToolTipWindow();
			return B.Prefab(() =>
			{
				GameObject root = B.Obj("ChooseUnitsScene");
				Camera cam = B.MainCamera("Camera", root, new Vector3(0, 0, -10));
				ChooseUnits c = B.Add<ChooseUnits>("ChooseUnits", root);
				c.cam = cam;
				c.settingsPrefab = settings;
				c.prefabsLibraryPrefab = library;
				c.AchivePrefab = achive;
				c.emptyPlace = slot;
				c.emptyPlaceCaptain = captainSlot;
				c.closedPlace = closedSlot;
				c.unitIconP = icon;
				c.testAchivement = test;
				c.parent = B.Obj("Units", root);

				c.menu = B.Obj("Menu", root);
				// The menu sits 1 unit in front of the camera at z -10. Its 0.0015 scale turns
				// NGUI pixel sizes into world units, so 100 px becomes 0.15 units.
				c.menu.transform.position = new Vector3(0, -0.7f, -9);
				c.menu.transform.localScale = new Vector3(0.0015f, 0.0015f, 0.0015f);
				c.back = B.Button("Back", c.menu);
				c.addB = B.Button("Add", c.menu);
				c.removeB = B.Button("Remove", c.menu);
				c.play = B.Button("Play", c.menu);
				c.upgrade = B.Button("Upgrade", c.menu);
				c.removeNonActive = B.Texture("RemoveInactive", c.menu);
				c.upgradeNonActive = B.Texture("UpgradeInactive", c.menu);
				c.addNonActive = B.Texture("AddInactive", c.menu);
				c.playNonActive = B.Texture("PlayInactive", c.menu);
				// PlayNotActive and playNonActive name the same object.
				c.PlayNotActive = c.playNonActive.gameObject;
				c.money = B.Label("Money", c.menu);
				c.moneyForUpgrade = B.Label("UpgradeCost", c.menu);
				c.ChooseUnitsTitle = B.Add<UISprite>("Title", c.menu);
				c.Vehicles = B.Add<UISprite>("VehiclesTitle", c.menu);
				// There are five slot frames, all hidden in the template.
				c.selectionRam = new GameObject[5];
				for (int i = 0; i < 5; i++)
				{
					c.selectionRam[i] = B.Obj("SlotFrame" + i, c.menu);
					c.selectionRam[i].SetActive(false);
				}

				Vehicles3D v = B.Add<Vehicles3D>("Vehicles3D", root);
				c.vehicles3D = v;
				v.chooseUnits = c;
				v.sourceClick = v.gameObject.AddComponent<AudioSource>();
				v.sourceClick.clip = B.Clip("Click", 0.2f);
				v.unitInfoLinePrefab = infoLine;
				v.SelectedUnitBG = B.Obj("SelectedUnitBG", v.gameObject);
				v.unitDescription = B.Label("UnitDescription", v.gameObject);
				v.names = B.Add<UISprite>("UnitName", v.gameObject);
				v.names.gameObject.AddComponent<BoxCollider>();
				// The unit name sprite is placed by world position at (0,10,50), well behind the
				// menu.
				v.names.transform.position = new Vector3(0, 10, 50);
				for (int l = 0; l < levels; l++)
				{
					GameObject grade = B.Texture("Grade" + (l + 1), v.gameObject).gameObject;
					grade.SetActive(false);
					v.unitGradeTextures.Add(grade);
				}
				c.unitsCountText = new UILabel[6];
				c.Colliders = new List<BoxCollider>();
				// The loop runs for the six types, with (UnitClassType)i giving each type's name.
				// unitVehiclesPrefabs gets a null per type, so it reaches six entries.
				// unitVehiclesPos and unitRotPoint are only indexed here, never created, so they
				// must already hold six entries when this runs.
				for (int i = 0; i < 6; i++)
				{
					string type = ((UnitClassType)i).ToString();
					v.unitVehiclesPrefabs.Add(null);
					v.SelectionLocalPos.Add(v.unitVehiclesPos[i]);
					v.unitRotPoint[i] = v.unitVehiclesPos[i];
					c.unitsCountText[i] = B.Label(type + "Count", c.menu);
					// Each type gets a box at root level: a 3×3×3 collider at that unit's
					// position, tagged with its index through PositionInArray. Colliders and
					// unitsCountText keep the same index order as the types.
					GameObject box = B.Obj(type, root);
					box.transform.position = v.unitVehiclesPos[i];
					box.AddComponent<PositionInArray>().arrayPosition = i;
					BoxCollider bc = box.AddComponent<BoxCollider>();
					bc.size = new Vector3(3, 3, 3);
					c.Colliders.Add(bc);
				}

				// The GUI tutorial of the menus: Add, then Play (alone taking taps), each step saved as visited.
				TutorialGUI tut = B.Add<TutorialGUI>("TutorialGUI", root);
				tut.TextWindowPrefab = tip;
				tut.GUICamera = cam.gameObject;
				tut.TutorialEvents = new[] { Battle.GUIStep("TutUnitsTitle", "TutUnits", c.addB, false), Battle.GUIStep("TutPlayTitle", "TutPlay", c.play, true) };
				// SaveVisit is set on each step after the array is built.
				foreach (GUITutorialEvent e in tut.TutorialEvents)
					e.SaveVisit = true;
				return root;
			});
		}

		// The achievements list: one AchiveBlock per achievement of the Achivement prefab.
		public static GameObject Achivement()
		{
			GameObject achive = Library.AchivePrefab;
			// The block count is read once, before the template is built. An achievement list that
			// later grows gets no extra blocks, and an empty one gives none.
			int count = achive.GetComponent<Achivement>().allAchivements.Count;
			return B.Prefab(() =>
			{
				GameObject root = B.Obj("Achivement");
				AchivementWindow w = root.AddComponent<AchivementWindow>();
				w.AchivePrefab = achive;
				w.parent = B.Obj("UI Root", root);
				w.Back = B.Button("Back", w.parent);
				w.title = B.Add<UISprite>("Title", w.parent);
				w.ProgressBarTexture = B.Tex("ProgressBarReached");
				w.BodyReachTexture = B.Tex("BodyReached");
				w.ColShader = Shader.Find("Unlit/Transparent Colored");
				for (int i = 0; i < count; i++)
				{
					// Block i is named Achivement(i+1) and carries index i, matching its place in
					// AchivementsList.
					AchiveBlock a = B.Add<AchiveBlock>("Achivement" + (i + 1), w.parent);
					w.AchivementsList.Add(a);
					a.index = i;
					a.mainIcon = B.Texture("MainIcon", a.gameObject);
					a.icon = B.Texture("Icon", a.gameObject);
					a.body = B.Texture("Body", a.gameObject);
					a.progressBarBG = B.Texture("ProgressBarBG", a.gameObject);
					a.progressBar = B.Texture("ProgressBar", a.gameObject);
					a.openIcon = B.Texture("OpenIcon", a.gameObject);
					a.achiveName = B.Label("Name", a.gameObject);
					a.desc = B.Label("Description", a.gameObject);
					a.progressPercent = B.Label("Progress", a.gameObject);
					a.open = B.Label("Reward", a.gameObject);
				}
				// The three Opened labels and three Bonus labels each get a BoxCollider so they
				// take taps. openedAchive[i] and generalBonus[i] are read back by index right
				// after being added.
				for (int i = 0; i < 3; i++)
				{
					w.openedAchive.Add(B.Label("Opened" + i, w.parent));
					w.openedAchive[i].gameObject.AddComponent<BoxCollider>();
					w.generalBonus.Add(B.Label("Bonus" + i, w.parent));
					w.generalBonus[i].gameObject.AddComponent<BoxCollider>();
				}
				return root;
			});
		}
	}
}
