// The start: plays the Unity player's part. It registers the scenes, loads StartScene, then reads one command a line
// from standard input and runs frames in between. PlayerPrefs live in the file named by COSMOBATTLES_PREFS.
//
// Commands:
//   show                 the screen: scene, active labels (object: text), active buttons, sliders, the Options check boxes, the menu music; in a battle the round,
//                        whose turn it is, every unit and building (faction, type, cell, health, ammo, bonus, flag, shield), bonuses and active tiles
//   click <name> [n]     clicks the active button of that object name (the n-th of that name, from 1), then 1 s passes
//   slide <name> <0..1>  moves the slider of that object name to that value
//   tap <i> <j>          taps map cell (i,j) through the main camera, as a finger: down one frame, up the next
//   tap <name>           taps the object of that name the same way
//   press <i> <j>        holds a finger on map cell (i,j) for the game's long-press time (enemy info)
//   drag <from> <to> [n] puts a finger on the first object, moves it onto the second (the n-th of that name) and lifts it
//                        (choose units; Tile_i_j pans the map)
//   pinch <pixels>       two fingers move apart by that many pixels (zoom in), or together when negative (zoom out)
//   key <key>            presses a key for one frame, e.g. key escape (Android's Back)
//   wait <seconds>       lets that much game time pass
//   quit                 ends the program (so do the end of input and the game's Exit button)
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.NGUI.Interaction;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;

namespace CosmoBattles.Host
{
	public static class Program
	{
		public static void Main()
		{
			Game.Boot();
			string line;
			// Ends on the game's Exit (Player.quit), at the end of input, or on quit.
			while (!Player.quit && (line = Console.ReadLine()) != null)
			{
				// Each command is echoed, so the output reads as a transcript.
				Console.WriteLine("> " + line);
				if (!Commands.Execute(line, Console.Out))
					break;
			}
			// Reached on every way out of the loop, so PlayerPrefs are written to their file once
			// at the end.
			PlayerPrefs.Save();
		}
	}

	public static class Game
	{
		static bool registered;
		static Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();

		// Every scene the code loads, in build order.
		public static void Register()
		{
			// Register can be called more than once; scenes are registered only the first time.
			if (registered)
				return;
			registered = true;
			Scene("StartScene", Menus.StartScene);
			Scene("SelectMission", Menus.SelectMission);
			Scene("ChooseUnitsScene", Menus.ChooseUnitsScene);
			Scene("Achivement", Menus.Achivement);
			for (int n = 1; n <= 20; n++)
			{
				// A fresh copy per iteration. Otherwise the lambdas would share n and all build
				// mission 21.
				int mission = n;
				Player.RegisterScene("mission" + n, () => Battle.Build(mission));
			}
		}

		// A menu scene is a template built once per Reset; loading it clones it, so every script wakes with its fields set.
		static void Scene(string name, Func<GameObject> build)
		{
			Player.RegisterScene(name, () =>
			{
				GameObject template;
				// Unity's == treats a destroyed object as null, so a destroyed template is rebuilt
				// on the next load of its scene.
				if (!scenes.TryGetValue(name, out template) || template == null)
					scenes[name] = template = build();
				// Instantiate points references inside the template at the copy's own objects, so
				// links such as ChooseUnits and Vehicles3D stay within each loaded scene.
				// References outside it, like the shared prefabs, are kept.
				GameObject scene = (GameObject)UnityEngine.Object.Instantiate(template);
				// Instantiate would name it "StartScene(Clone)".
				scene.name = name;
			});
		}

		public static void Boot()
		{
			// Order: scenes first, then the reset, then the statics cleared and re-initialized, so
			// the first scene wakes with the game's statics fresh.
			Register();
			Player.Reset();
			FreshStatics();
			Player.LoadSceneNow("StartScene");
			// Five frames (1/6 s), so the scene's scripts have started before the first command.
			Player.Frames(5);
		}

		// The statics of the game's classes (and NGUI's) as a new process has them: defaults, then the static initializers.
		// The engine stand-in's (Player.Reset; PlayerPrefs keeps its file) and the start's own are left alone.
		static void FreshStatics()
		{
			List<Type> types = new List<Type>();
			foreach (Type t in typeof(Game).Assembly.GetTypes())
				if (t.Namespace != "UnityEngine" && t.Namespace != typeof(Game).Namespace && !t.ContainsGenericParameters)
				{
					types.Add(t);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							f.SetValue(null, null);
				}
			// Reflection only makes sure a static initializer ran once; a call in IL runs it again.
			DynamicMethod init = new DynamicMethod("FreshStatics", null, Type.EmptyTypes, typeof(Game).Module, true);
			// The last argument skips visibility checks, which calling private type initializers
			// needs.
			ILGenerator il = init.GetILGenerator();
			foreach (Type t in types)
				if (t.TypeInitializer != null)
					il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			init.Invoke(null, null);
		}
	}

	public static class Commands
	{
		// Runs one command; false on quit.
		public static bool Execute(string line, TextWriter output)
		{
			// Words are split at spaces and tabs, so an object whose name has a space, such as "UI
			// Root", cannot be addressed.
			string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// A blank line does nothing and prints nothing.
			if (w.Length == 0)
				return true;
			int i, j;
			switch (w[0])
			{
				case "quit":
					return false;
				case "show":
					output.Write(Screen());
					return true;
				case "click":
					UIButtonClick b = Button(w.Length > 1 ? w[1] : "", w.Length > 2 ? int.Parse(w[2]) : 1);
					if (b == null)
						output.WriteLine("no active button " + line.Substring(5).Trim());
					else
					{
						// The touch that clicks the button also reaches the battle's InputManager (down, then up after OnClick).
						Vector3 at = Camera.main != null ? Camera.main.WorldToScreenPoint(b.transform.position) : Vector3.zero;
						// Outside a battle no touch is sent; OnClick alone does the click.
						if (InputManager.Instance != null)
						{
							Finger(at, TouchPhase.Began, true);
							Player.Frame();
						}
						b.SendMessage("OnClick");
						if (InputManager.Instance != null)
						{
							Finger(at, TouchPhase.Ended, false);
							Player.Frame();
							// No touches remain for the next frame.
							Input.SetTouches();
						}
						Player.Run(1f);
					}
					return true;
				case "slide":
					// A slider needs both a name and a value; with fewer words it reports no
					// slider.
					GameObject s = w.Length > 2 ? Find(w[1]) : null;
					if (s == null || s.GetComponent<UISlider>() == null)
						output.WriteLine("no slider " + (w.Length > 1 ? w[1] : ""));
					else
					{
						// Invariant culture: "0.5" reads the same whatever the machine's locale.
						s.GetComponent<UISlider>().sliderValue = float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture);
						Player.Run(0.5f);
					}
					return true;
				case "tap":
				case "press":
					// Two numbers mean a cell and a single word means an object name. Press works
					// on either, but only in a battle.
					Vector3? p = w.Length == 3 && int.TryParse(w[1], out i) && int.TryParse(w[2], out j) ? Cell(i, j) : (w.Length == 2 ? At(w[1]) : null);
					if (p == null || (w[0] == "press" && InputManager.Instance == null))
						output.WriteLine("nothing to " + line);
					else
						Gesture(p.Value, p.Value, w[0] == "press" ? InputManager.Instance.timeToSelectEnemy + 0.2f : 0f, 0f);
					return true;
				case "drag":
					// n picks among targets of the same name; the start is always the first match.
					Vector3? from = w.Length >= 3 ? At(w[1]) : null, to = w.Length >= 3 ? At(w[2], w.Length > 3 ? int.Parse(w[3]) : 1) : null;
					if (from == null || to == null)
						output.WriteLine("nothing to " + line);
					else
						Gesture(from.Value, to.Value, 0.2f, 0.2f);
					return true;
				case "pinch":
					// Two fingers 400 px apart at the middle of the screen move apart by that many pixels (negative: together) in 1/3 s.
					Vector3 mid = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2, 0);
					// Eleven frames: Began at k = 0, then Moved. The fingers lift by clearing the
					// touches, without an Ended phase.
					for (int k = 0; k <= 10; k++)
					{
						// Half the gap: 200 at k = 0, 200 + pixels / 2 at k = 10. For pinch 100
						// the fingers go from 400 to 500 px apart.
						float r = 200 + float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * k / 20;
						TouchPhase phase = k == 0 ? TouchPhase.Began : TouchPhase.Moved;
						Input.SetTouches(Touch(0, mid - new Vector3(r, 0, 0), phase), Touch(1, mid + new Vector3(r, 0, 0), phase));
						Player.Frame();
					}
					Input.SetTouches();
					Player.Run(1f);
					return true;
				case "key":
					// Key names ignore case; an unknown name makes Enum.Parse throw.
					Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					Player.Run(1f);
					return true;
				case "wait":
					Player.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
					return true;
				default:
					output.WriteLine("commands: show, click <name> [n], slide <name> <0..1>, tap <i> <j>, tap <name>, press <i> <j>, drag <from> <to> [n], pinch <pixels>, key <key>, wait <seconds>, quit");
					return true;
			}
		}

		// A finger (and the mouse that mirrors it on Android) down at a, held there 'hold' seconds, moved to b in 'move'
		// seconds, lifted at b (a frame is 1/30 s of game time).
		static void Gesture(Vector3 a, Vector3 b, float hold, float move)
		{
			Finger(a, TouchPhase.Began, true);
			Player.Frame();
			// Seconds become whole frames, rounded down: 0.2 s gives 6 frames, and 0.01 s gives
			// none.
			int holdFrames = (int)(hold * 30), moveFrames = (int)(move * 30);
			for (int k = 0; k < holdFrames; k++)
			{
				Finger(a, TouchPhase.Moved, true);
				Player.Frame();
			}
			// Counting from k = 1, the first step moves away from a and the last lands exactly on
			// b. With no move frames the loop is skipped, so there is no division by zero.
			for (int k = 1; k <= moveFrames; k++)
			{
				Finger(Vector3.Lerp(a, b, (float)k / moveFrames), TouchPhase.Moved, true);
				Player.Frame();
			}
			Finger(b, TouchPhase.Ended, false);
			Player.Frame();
			// Touches are cleared after the Ended frame, so the next frame sees none.
			Input.SetTouches();
			Player.Run(1f);
		}

		static void Finger(Vector3 pos, TouchPhase phase, bool held)
		{
			Input.SetMouse(pos, held);
			Input.SetTouches(Touch(0, pos, phase));
		}

		static Touch Touch(int id, Vector3 pos, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = id;
			t.phase = phase;
			t.position = new Vector2(pos.x, pos.y);
			return t;
		}

		// Screen point of map cell (i,j).
		static Vector3? Cell(int i, int j)
		{
			if (MapManager.Instance == null || Camera.main == null)
				return null;
			return Camera.main.WorldToScreenPoint(MapManager.Instance.GetPositionByCellIndex(new Point(i, j)));
		}

		// Screen point of the active object of that name (the middle of its collider if it has one).
		static Vector3? At(string name, int n = 1)
		{
			GameObject go = Find(name, n);
			if (go == null || Camera.main == null)
				return null;
			// The collider's centre is in world space and differs from the transform's position
			// when the collider is offset; aiming there hits it.
			Vector3 pos = go.collider != null ? go.collider.bounds.center : go.transform.position;
			return Camera.main.WorldToScreenPoint(pos);
		}

		static bool Named(GameObject go, string name)
		{
			// Copies made by Instantiate carry "(Clone)"; both forms match.
			return go.name == name || go.name == name + "(Clone)";
		}

		// The n-th (from 1) active object of that name.
		static GameObject Find(string name, int n = 1)
		{
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
				if (t.gameObject.activeInHierarchy && Named(t.gameObject, name) && --n == 0)
					return t.gameObject;
			return null;
		}

		// Clickable buttons: active, enabled, and with an enabled collider when they have one.
		static List<UIButtonClick> Buttons()
		{
			List<UIButtonClick> list = new List<UIButtonClick>();
			foreach (UIButtonClick b in UnityEngine.Object.FindObjectsOfType(typeof(UIButtonClick)))
				if (b.enabled && b.gameObject.activeInHierarchy && (b.collider == null || b.collider.enabled))
					list.Add(b);
			return list;
		}

		static UIButtonClick Button(string name, int n)
		{
			foreach (UIButtonClick b in Buttons())
				if (Named(b.gameObject, name) && --n == 0)
					return b;
			return null;
		}

		static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene: " + Application.loadedLevelName);
			List<UILabel> labels = new List<UILabel>();
			Dictionary<string, int> seen = new Dictionary<string, int>();
			foreach (UILabel l in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
				if (l.enabled && l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text))
				{
					labels.Add(l);
					// Names used by more than one label get their parent's name in front, e.g.
					// "Achivement1/Name".
					seen[l.name] = seen.ContainsKey(l.name) ? seen[l.name] + 1 : 1;
				}
			foreach (UILabel l in labels)
			{
				string name = seen[l.name] > 1 && l.transform.parent != null ? l.transform.parent.name + "/" + l.name : l.name;
				// Line breaks become " / ", so each label stays on one line.
				sb.AppendLine("  " + name + ": " + l.text.Replace("\n", " / "));
			}
			List<string> names = new List<string>();
			foreach (UIButtonClick b in Buttons())
				names.Add(b.name);
			sb.AppendLine("buttons: " + string.Join(" ", names));
			foreach (UISlider s in UnityEngine.Object.FindObjectsOfType(typeof(UISlider)))
				if (s.gameObject.activeInHierarchy)
					sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "slider {0}: {1:0.00}{2}", s.name, s.sliderValue, s.enabled ? "" : " (off)"));
			if (Music.Instance != null)
				sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "music: {0}, volume {1:0.00}", Music.Instance.isPlay() ? "playing" : "stopped", Music.Instance.GetComponent<AudioSource>().volume));
			if (Effects.Instance != null)
			{
				AudioSource m = Effects.Instance.MainMusic;
				sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "battle music: {0}, volume {1:0.00}", m.isPlaying ? m.clip.name : "stopped", m.volume));
				foreach (AudioSource a in Effects.Instance.GetComponents<AudioSource>())
					if (a.isPlaying)
						sb.AppendLine("sound: " + a.clip.name);
			}
			// The Options window's check boxes: the texture each shows.
			if (OptionsWindows.Instance != null)
				foreach (UITexture t in new[] { OptionsWindows.Instance.musicCheckbox, OptionsWindows.Instance.soundCheckbox, OptionsWindows.Instance.box })
					sb.AppendLine("check box " + t.name + ": " + t.mainTexture.name);
			// The pause or result window's pictures: its title, the stars and the objectives' marks that show.
			MonoBehaviour w = ResultScreen.Instance != null ? (MonoBehaviour)ResultScreen.Instance : PauseScreen.Instance;
			if (w != null && w.gameObject.activeInHierarchy)
			{
				List<string> pics = new List<string>();
				// Direct children only.
				foreach (Transform t in w.transform)
					if (t.gameObject.activeSelf && t.GetComponent<UIButtonClick>() == null && (t.GetComponent<UISprite>() != null || t.GetComponent<UITexture>() != null))
						pics.Add(t.GetComponent<UISprite>() != null ? t.name + " " + t.GetComponent<UISprite>().spriteName : t.name);
				sb.AppendLine("pictures: " + string.Join(", ", pics));
			}
			if (SceneManager.Instance != null)
				Battlefield(sb);
			return sb.ToString();
		}

		static void Battlefield(StringBuilder sb)
		{
			sb.AppendLine("round " + SceneManager.Instance.RoundId + ", " +
				(InputManager.Instance != null && InputManager.Instance.EnableMovingInput ? "your turn" : "wait (the other side or an animation)"));
			Vector3 c = Camera.main.transform.position;
			sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "camera at ({0:0.0}, {1:0.0}, {2:0.0})", c.x, c.y, c.z));
			CameraManager cm = Camera.main.GetComponent<CameraManager>();
			if (cm != null)
				sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "background offset: big ({0:0.000}, {1:0.000}), small ({2:0.000}, {3:0.000})",
					cm.backBig.material.mainTextureOffset.x, cm.backBig.material.mainTextureOffset.y, cm.backSmall.material.mainTextureOffset.x, cm.backSmall.material.mainTextureOffset.y));
			BaseObject sel = InputManager.Instance != null ? InputManager.Instance.GetSelectedUnit() : null;
			if (sel != null && GameObject.Find("Ground") != null)
			{
				// Indexed by HexType; a missing row counts as 0 cells.
				Point[][] grid = GameObject.Find("Ground").GetComponent<HexGridController>().GetSelectionGrids();
				sb.AppendLine(string.Format("selected: {0} {1} at ({2},{3}), cells to move {4}, to shoot {5}, to move or shoot {6}", sel.factionId, sel is Unit ? ((Unit)sel).unitType.ToString() : sel.name,
					sel.MapPosition.X, sel.MapPosition.Y, Count(grid[(int)HexType.Move]), Count(grid[(int)HexType.Shoot]), Count(grid[(int)HexType.MoveShoot])));
			}
			foreach (FactionManager f in SceneManager.Instance.factions)
			{
				foreach (Unit u in f.Units)
					if (u != null)
						sb.AppendLine(string.Format("  {0} {1} at ({2},{3}) health {4} ammo {5}{6}", u.factionId, u.unitType, u.MapPosition.X, u.MapPosition.Y, u.CurHealth, u.CurAmmo, u.IsDead ? " dead" : "") + Carries(u) + (u.gameObject.activeSelf ? "" : " hidden"));
				foreach (BaseBuilding b in f.Buildings)
					if (b != null)
						sb.AppendLine(string.Format("  {0} building {1} at ({2},{3}) health {4}{5}", b.factionId, b.name, b.MapPosition.X, b.MapPosition.Y, b.CurHealth, b.IsDead ? " dead" : "") +
							(b.GetComponent<EnergyStation>() != null && b.GetComponent<EnergyStation>().shield[0].activeSelf ? " shield on" : "") + (b.gameObject.activeSelf ? "" : " hidden"));
			}
			// What the developers' panel (PerformanceTest) switched off.
			PerformanceTest pt = (PerformanceTest)UnityEngine.Object.FindObjectOfType(typeof(PerformanceTest));
			if (pt != null)
			{
				List<string> off = new List<string>();
				foreach (GameObject go in new[] { pt.UIRoot, pt.BGRoot, pt.DecotarionRoot, pt.GroundRoot })
					if (!go.activeSelf)
						off.Add(go.name);
				Animation anim = (Animation)UnityEngine.Object.FindObjectOfType(typeof(Animation));
				if (anim != null && !anim.enabled)
					off.Add("animations");
				if (off.Count > 0)
					sb.AppendLine("switched off: " + string.Join(", ", off));
			}
			// Map objects: bonuses lying on the map, active tiles (buttons, teleports, the flag) not yet used or carried.
			foreach (Bonus b in BonusManager.BonusObjects)
				sb.AppendLine(string.Format("  bonus at ({0},{1})", b.MapPosition.X, b.MapPosition.Y));
			foreach (BaseActiveTile t in UnityEngine.Object.FindObjectsOfType(typeof(BaseActiveTile)))
				if (!Mission.Instance.UsedActiveTiles.Contains(t) && !(t is FlagManager && ((FlagManager)t).UnitWhoPicked != null))
					sb.AppendLine(string.Format("  {0} at ({1},{2})", t.name, t.MapPosition.X, t.MapPosition.Y));
		}

		static int Count(Point[] row)
		{
			return row == null ? 0 : row.Length;
		}

		// What a unit carries: the icon of the bonus it picked, the flag.
		static string Carries(Unit u)
		{
			BonusInfo icon = u.GetComponentInChildren<BonusInfo>();
			return (icon != null ? " bonus " + icon.Type : "") + (u.CaptureFlag != null ? " with flag" : "") + (u.LockUnit ? " force field" : "");
		}
	}
}
