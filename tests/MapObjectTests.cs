/*
 * Starts a battle with a five-unit squad and steers its captain with taps to the special map
 * objects. These are a bonus that respawns, a button that sets off a mine, a teleport pair, a
 * capture flag that calls in reinforcements and survives Continue, and an energy station whose
 * fall frees a shielded enemy. Every start reseeds Unity's random generator before the fresh boot
 * so outcomes repeat; the cells come from Battle's constants.
 */
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The map objects of the start's battle layout (host/Battle.cs), reached by a scout captain with taps on map cells.
	public class MapObjectTests
	{
		/// <summary>
		/// n picks the mission scene; the unit LoadBattle returns is the scout every tap moves.
		/// </summary>
		static Unit StartBattle(int n)
		{
			// runs repeat from here whatever ran before (where the bonus lands, what it hides)
			UnityEngine.Random.seed = 12345;
			FreshStart();
			return LoadBattle(n, UnitClassType.Airplane, UnitClassType.MeleeTank, UnitClassType.RangeTank, UnitClassType.Fighter, UnitClassType.Support);
		}

		/// <summary>
		/// GameObject.Find returns null for a missing name, so the test fails here with a
		/// NullReferenceException.
		/// </summary>
		static T Find<T>(string name) where T : Component
		{
			return GameObject.Find(name).GetComponent<T>();
		}

		[Fact]
		public void UnitPicksUpABonusThatComesBackThreeRoundsLater()
		{
			Unit scout = StartBattle(2);
			Assert.Single(BonusManager.BonusObjects);
			Bonus bonus = BonusManager.BonusObjects[0];
			Tap(bonus.MapPosition);
			// this one is an Explosion: the camera shows an enemy blown up, then comes back
			Player.Run(3f);
			Assert.Equal(bonus.MapPosition, scout.MapPosition);
			Assert.Empty(BonusManager.BonusObjects);
			// Unity's overloaded == reports the destroyed bonus as null while the managed
			// reference is kept, and the next lines still read from it.
			Assert.True(bonus == null);
			Assert.Equal(bonus.HideBonus, scout.GetComponentInChildren<BonusInfo>().Type);

			// The bonus is still absent after two EndTurn calls and back after the third, which is
			// the three rounds the test name counts.
			EndTurn();
			Tap(new Point(0, 0));
			EndTurn();
			Assert.Empty(BonusManager.BonusObjects);
			EndTurn();
			Assert.Single(BonusManager.BonusObjects);
			Assert.Equal(MiscType.Bonus, MapManager.Instance.GetMiscType(BonusManager.BonusObjects[0].MapPosition));
		}

		[Fact]
		public void ActiveButtonBlowsUpTheMineOnceAndDamagesTheBuildingBesideIt()
		{
			StartBattle(2);
			Building plant = Find<Building>("PowerPlant");
			Tap(Battle.ButtonCell);
			// The plant starts at 150, so this range of 106 to 114 means a blast of about 40 give
			// or take 4.
			Assert.InRange(plant.CurHealth, 150 - 44, 150 - 36);
			// Both the active tile and the Mine object are gone, so the button cannot fire a
			// second time.
			Assert.Null(Mission.Instance.GetActiveTileInCell(Battle.ButtonCell));
			Assert.Null(GameObject.Find("Mine"));
			Assert.True(InputManager.Instance.EnableMovingInput);
		}

		[Fact]
		public void UnitEndingOnATeleportComesOutOfItsPair()
		{
			Unit scout = StartBattle(2);
			Tap(Battle.TeleportA);
			Assert.Equal(Battle.TeleportB, scout.MapPosition);
			Assert.Same(scout, MapManager.Instance.GetObjectByCellIndex(Battle.TeleportB));
			Assert.Null(MapManager.Instance.GetObjectByCellIndex(Battle.TeleportA));
			// The occupancy registry, the unit's stored cell and its world position all agree on
			// TeleportB.
			Assert.Equal(Battle.TeleportB, MapManager.Instance.GetCellIndexByPosition(scout.transform.position));
		}

		[Fact]
		public void FlagTakenToItsPointWinsTheCaptureMission()
		{
			Unit scout = StartBattle(10);
			MissionObjective capture = Mission.Instance.missionObjectives[0];
			Assert.False(capture.effectMarkers[0].activeSelf);
			Tap(Battle.FlagCell);
			Assert.NotNull(scout.CaptureFlag);
			Assert.Same(scout, FlagManager.Instance.UnitWhoPicked);
			Assert.True(capture.effectMarkers[0].activeSelf);
			int enemies = SceneManager.Instance.factions[1].Units.Count;
			EndTurn();
			// Taking the flag brought the enemy's reinforcement.
			Assert.Equal(enemies + 1, SceneManager.Instance.factions[1].Units.Count);
			// The reinforcement is appended to the end of the AI unit list, at index enemies.
			Assert.Equal(Battle.ReinforcementCell, SceneManager.Instance.factions[1].Units[enemies].MapPosition);

			// Continue after a restart (mission 10 asks for the stars of the missions before it) keeps the flag
			// carried and its point marked.
			for (int m = 1; m < 10; m++)
				GameSettings.Instance.SetMissionState("mission" + m, MissionState.ThreeStar);
			// capture is read again from the new Mission.Instance, because the restart replaced
			// the mission.
			RestartAndContinue();
			capture = Mission.Instance.missionObjectives[0];
			// Round 2 shows the saved state was taken after the EndTurn.
			Assert.Equal(2, SceneManager.Instance.RoundId);
			Assert.True(capture.effectMarkers[0].activeSelf);
			// Tapping the flag cell, then HomeCell, brings the flag to its point, which completes
			// the objective.
			Tap(Battle.FlagCell);
			Tap(Battle.HomeCell);
			Assert.Equal(MissionObjectiveStatus.Succeeded, capture.status);
		}

		[Fact]
		public void ShotDownStationLeavesTheMapAndDropsItsShield()
		{
			StartBattle(2);
			Building station = Find<Building>("EnergyStation");
			Unit guarded = Find<Unit>("EnemySupport");
			Assert.True(guarded.LockUnit);
			Point shielded = new Point(8, 0);
			// (8,0) counts as an obstacle while the shield stands; later checks expect it free
			// once the station is dead.
			Assert.True(MapManager.Instance.CheckObstacle(shielded));
			// The scout moves to (6,0) and then shoots the station; one shot leaves it alive, so a
			// second one follows after EndTurn.
			Tap(new Point(6, 0));
			Tap(Battle.StationCell);
			Assert.True(station.CurHealth < station.health);
			EndTurn();
			Tap(Battle.StationCell);
			Player.Run(3f);

			Assert.True(station.IsDead);
			Assert.Null(MapManager.Instance.GetObjectByCellIndex(Battle.StationCell));
			Assert.False(MapManager.Instance.CheckObstacle(shielded));
			Assert.False(station.GetComponent<EnergyStation>().shield[0].activeSelf);
			// The AI faction's statistics count the station as one building lost.
			Assert.Equal(1, StatisticsManager.FactionData[(int)Faction.AI].BuildingsLost);
			Assert.False(guarded.LockUnit);
		}
	}
}
