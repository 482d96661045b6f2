using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The battle saves itself at the start of each player round; a restart on the same PlayerPrefs offers Continue,
	// which rebuilds that battle (mission2: a Scout and a MeleeTank against a scene-placed Support and three spawned units).
	public class SaveTests
	{
		// Boots on a fresh PlayerPrefs file where mission1 is won and starts mission2 as the select screen would.
		static void StartBattle()
		{
			FreshStart();
			GameSettings.Instance.SetMissionState("mission1", MissionState.OneStar);
			// Zero-based: index 1 is mission2, playable because mission1 is marked won.
			MissionsInfo.CurMissionIndex = 1;
			LoadBattle(2, UnitClassType.Airplane, UnitClassType.MeleeTank);
		}

		// The battle part of the printed screen: round, turn, every unit and building with cell, health and ammo
		// (not the selection nor a spent bonus's icon: the save has neither).
		static string Field()
		{
			string s = Run("show");
			// Keeps the text from the "round" line on. If that line is missing, IndexOf gives -1
			// and the whole screen is kept, so the StartsWith check fails.
			return Regex.Replace(s.Substring(s.IndexOf("\nround ") + 1), "selected:.*\n| bonus \\w+", "");
		}

		static Building Station()
		{
			// Expects one EnergyStation in the scene. With none, FindObjectOfType returns null and
			// the cast object throws.
			return ((EnergyStation)UnityEngine.Object.FindObjectOfType(typeof(EnergyStation))).GetComponent<Building>();
		}

		[Fact]
		public void ContinueAfterARestartBringsBackRoundTwoAndALossDeletesTheSave()
		{
			StartBattle();
			// Three seconds for the Airplane to reach the flag. The assert below expects it at
			// (4,4) carrying it.
			Tap(Battle.FlagCell, 3f);
			EndTurn();
			// Taken after the save made at round 2's start, so it is what Continue must rebuild.
			string before = Field();
			Assert.StartsWith("round 2, your turn", before);
			Assert.Matches("Airplane at \\(4,4\\).* with flag", before);

			RestartAndContinue();
			Assert.Equal("mission2", Application.loadedLevelName);
			Assert.Equal(before, Field());
			// The HUD holds both units' icons.
			Assert.Equal(2, Regex.Matches(Run("show"), "UnitIcon\\(Clone\\)/HealthPercent").Count);

			// The enemy's next turn finishes the squad: the lost battle's save is gone.
			Run("click EndTurn");
			// Up to 60 seconds for the enemy turn to end the battle.
			for (int i = 0; i < 60 && ResultScreen.Instance == null; i++)
				Player.Run(1f);
			Assert.Equal(MissionStatus.MissionFailed, Mission.Instance.Status);
			// Read back from the file as a restart would, so the keys are checked on disk, not in
			// memory.
			PlayerPrefs.Reload();
			Assert.False(PlayerPrefs.HasKey("isGameSaved") || PlayerPrefs.HasKey("svF0U0"));
		}

		[Fact]
		public void ContinueWithTheFlagCarriedAwayRestoresNoTileButTheButtons()
		{
			StartBattle();
			Tap(Battle.FlagCell, 3f);
			EndTurn();
			// The carrier steps on the mine button.
			Tap(Battle.ButtonCell, 3f);
			// The automatic save only runs at a player round's start, so this saves the state
			// after the button step.
			GameSettings.Instance.SaveCurrentGameState();
			// The flag is a used tile but no button: the button's record alone is saved.
			Assert.Equal(1, PlayerPrefs.GetInt("svATc"));

			RestartAndContinue();
			Assert.Matches("Airplane at \\(3,6\\).* with flag", Field());
			// The used button stays used (a unit leaving it would blow up the mine again).
			Assert.Null(Mission.Instance.GetActiveTileInCell(Battle.ButtonCell));
		}

		[Fact]
		public void DestroyedBuildingStaysDownAndPickedBonusStaysOnItsUnit()
		{
			StartBattle();
			Station().TakeDamage(1000, 0f);
			Player.Run(1f);
			Assert.True(Station().IsDead);
			// The AI's units: the scene-placed Support first, then the spawned MeleeTank, Fighter and Arta.
			int[] nitro = { 0, 0, 0, 1, 0, 0 };
			SceneManager.Instance.factions[1].Units[2].AddBonusOnlyOnNextRound(nitro);
			GameSettings.Instance.SaveCurrentGameState();

			RestartAndContinue();
			Building station = Station();
			Assert.True(station.IsDead);
			// A dead building must leave its cell free after loading, not just stay hidden.
			Assert.Null(MapManager.Instance.GetObjectByCellIndex(station.MapPosition));
			Assert.DoesNotContain(station.GetComponentsInChildren<Renderer>(), r => r.enabled);
			var units = SceneManager.Instance.factions[1].Units;
			Assert.Equal(UnitClassType.Fighter, units[2].unitType);
			Assert.Equal(nitro, units[2].isBonusPicked.Single().Param);
			Assert.All(units.Where(u => u != units[2]), u => Assert.Empty(u.isBonusPicked));
		}

		[Fact]
		public void SaveRecordsRoundTrip()
		{
			// A negative value, a bool, a point and a vector with fractional and negative parts
			// all go through the text encoding.
			GameSettings.UnitSaved u = new GameSettings.UnitSaved(3, 1, 42, 2, -1, true, new Point(4, 5), new Vector3(0.5f, 0, -1.25f));
			GameSettings.UnitSaved u2 = new GameSettings.UnitSaved(u.CodeToString());
			// The encoded strings are compared, not the records themselves.
			Assert.Equal(u.CodeToString(), u2.CodeToString());
			Assert.Equal(new Point(4, 5), u2.mapPosition);
			GameSettings.PickedBonusSaved b = new GameSettings.PickedBonusSaved(new[] { 0, 10, 1, 1, 0, 0 }, 1, 0);
			Assert.Equal(b.CodeToString(), new GameSettings.PickedBonusSaved(b.CodeToString()).CodeToString());
			GameSettings.BonusSaved bonus = new GameSettings.BonusSaved(2, 3, BonusInfoType.Question, Point.Unspecified);
			// Point.Unspecified must survive encoding and come back as itself.
			Assert.Equal(Point.Unspecified, new GameSettings.BonusSaved(bonus.CodeToString()).MapPosition);
			// Each record parsed from text must encode back to exactly that text.
			Assert.Equal("0|7,6", new GameSettings.BuildingSaved("0|7,6").CodeToString());
			Assert.Equal("1|2|3,4", new GameSettings.RespawnSaved("1|2|3,4").CodeToString());
			Assert.Equal("3|2,6", new GameSettings.ActiveTileSaved("3|2,6").CodeToString());
			Assert.Equal("4,4", new GameSettings.FlagSaved("4,4").CodeToString());
		}
	}
}
