using System;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// Ranges by unit type and the AI's choices, in mission2 as the start builds it (see BattleTests).
	public class RoundTests
	{
		/// <summary>
		/// True when the cell is in either selection. MoveShoot cells count as both move and shoot.
		/// </summary>
		static bool Shown(HexType a, HexType b, int x, int y)
		{
			// The hex grid hangs on the scene object named "Ground".
			HexGridController grid = GameObject.Find("Ground").GetComponent<HexGridController>();
			return grid.checkIfPointInsideSelection(a, new Point(x, y)) || grid.checkIfPointInsideSelection(b, new Point(x, y));
		}

		// A long press on an enemy shows its move and shoot cells: ground units go round hills and shoot over them,
		// flying ones too, artillery cannot shoot next to itself but far away.
		[Fact]
		public void MoveAndShootCellsFollowTheUnitType()
		{
			FreshStart();
			LoadBattle(2);
			var table = new[]
			{
				// command, cell, can move there, can shoot there
				Tuple.Create("press 7 2", 5, 2, false, true),	// MeleeTank: hill
				Tuple.Create("press 7 2", 4, 2, true, false),	// moves 3, shoots 2
				Tuple.Create("press 8 4", 9, 6, false, true),	// Fighter: a friend's cell
				Tuple.Create("press 8 4", 9, 7, true, false),	// moves 4, shoots 3
				Tuple.Create("press 9 6", 9, 5, true, false),	// Arta: not next to itself
				Tuple.Create("press 9 6", 7, 5, true, true),
				Tuple.Create("press 9 6", 3, 3, false, true),	// shoots 6
			};
			foreach (var row in table)
			{
				Run(row.Item1);
				// Item4 is the expected move cell and Item5 the expected shoot cell, checked
				// against the highlight of the unit last pressed.
				Assert.Equal(row.Item4, Shown(HexType.Move, HexType.MoveShoot, row.Item2, row.Item3));
				Assert.Equal(row.Item5, Shown(HexType.Shoot, HexType.MoveShoot, row.Item2, row.Item3));
			}
		}

		// The enemy MeleeTank acts first: out of range, it walks its 3 cells toward the nearest of the squad and shoots it.
		[Fact]
		public void EnemyWalksToTheNearestAndShootsIt()
		{
			FreshStart();
			LoadBattle(2);
			Unit fighter = SceneManager.Instance.factions[0].Units[0], ours = SceneManager.Instance.factions[0].Units[1];
			// The enemy tank is found by its starting cell, so this must run before any turn ends.
			Unit tank = (Unit)MapManager.Instance.GetObjectByCellIndex(new Point(7, 2));
			Run("tap 1 4");
			Tap(new Point(3, 4), 2f);
			int health = ours.CurHealth;
			Run("click EndTurn");
			// Steps single frames, up to 900, and stops at the first loss of health. The tank's
			// cell is therefore read right after its shot, before anything else moves.
			for (int i = 0; i < 900 && ours.CurHealth == health; i++)
				Player.Frame();
			Assert.True(ours.CurHealth < health);
			Assert.Equal(fighter.health, fighter.CurHealth);
			Assert.Equal(new Point(5, 4), tank.MapPosition);
		}

		// Mission 3's reinforcements arrive every other round from the end of round 2; Continue keeps the countdown.
		[Fact]
		public void ReinforcementsArriveEveryOtherRoundAndContinueKeepsTheCountdown()
		{
			FreshStart();
			GameSettings.Instance.SetMissionState("mission1", MissionState.OneStar);
			GameSettings.Instance.SetMissionState("mission2", MissionState.OneStar);
			// Zero-based: index 2 is mission 3. It is set directly because LoadBattle does not
			// pass through SelectMission.
			MissionsInfo.CurMissionIndex = 2;
			LoadBattle(3, UnitClassType.Airplane, UnitClassType.MeleeTank, UnitClassType.Fighter);
			var enemies = SceneManager.Instance.factions[1].Units;
			// Counted before any round ends. The reinforcement is appended, so it lands at index
			// count.
			int count = enemies.Count;
			EndTurn();
			// Round 1's end brings nothing.
			Assert.Equal(count, enemies.Count);
			EndTurn();
			Assert.Equal(3, SceneManager.Instance.RoundId);
			Assert.Equal(count + 1, enemies.Count);
			Assert.Equal(Battle.ReinforcementCell, enemies[count].MapPosition);

			// The save made at round 3's start already holds the reinforcement. The list is read
			// again because the reloaded scene has new unit lists.
			RestartAndContinue();
			enemies = SceneManager.Instance.factions[1].Units;
			Assert.Equal(count + 1, enemies.Count);
			EndTurn();
			Assert.Equal(4, SceneManager.Instance.RoundId);
			// Round 3's end adds none; with every other round, the next one comes at the end of
			// round 4.
			Assert.Equal(count + 1, enemies.Count);
		}
	}
}
