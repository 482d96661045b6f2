/*
 * Starts mission2 and gives Mission hand-built objectives to see how it judges each objective type
 * won or lost. The cases cover a round limit or none, sequential mode, and the state after kills
 * or demolitions. Whole missions are then won to check stars, saved state, pay with the
 * achievement bonus and where Next leads. All table rows share one battle, so each act changes the
 * world for every row after it, and the row order matters.
 */
using System;
using System.Linq;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// Mission's objective rules on mission2 as the start builds it (a Fighter captain and a MeleeTank; an enemy MeleeTank,
	// Fighter, artillery and support unit; the player's Outpost, the enemy PowerPlant), and what a win records.
	public class ObjectiveTests
	{
		/// <summary>
		/// Missing points become an empty array while missing units and buildings stay null;
		/// buildings are cast to BaseBuilding, so each one must be one.
		/// </summary>
		static MissionObjective Objective(MissionObjectiveTypes type, Unit[] units = null, BaseObject[] points = null, BaseObject[] buildings = null)
		{
			MissionObjective o = new MissionObjective();
			o.missionObjectiveType = type;
			o.units = units == null ? null : units.ToList();
			o.points = points == null ? new GameObject[0] : points.Select(p => p.gameObject).ToArray();
			o.buildings = buildings == null ? null : buildings.Cast<BaseBuilding>().ToList();
			return o;
		}

		[Fact]
		public void ObjectiveRulesDecideWinAndLossForEachFamily()
		{
			StartMission(2, MissionDifficulty.Easy, MissionState.OneStar);
			Mission m = Mission.Instance;
			FactionManager user = SceneManager.Instance.factions[0], ai = SceneManager.Instance.factions[1];
			Unit captain = user.Units[0], tank = user.Units[1], enemyTank = ai.Units.First(u => u.unitType == UnitClassType.MeleeTank);
			BaseBuilding outpost = user.Buildings[0], plant = ai.Buildings.First(b => b.name.StartsWith("PowerPlant"));
			// A point is reached when a player's unit stands on its cell (the captain's own cell; the enemy tank's is not).
			BaseObject[] reached = { captain }, far = { enemyTank };

			// Sequential objectives: the second (already reached) is checked only once the first is done, then the mission is won.
			m.checkSequentially = true;
			// first waits on the enemy tank's cell; second already stands on the captain's cell
			// but stays InProgress, because only the first is checked.
			MissionObjective first = Objective(MissionObjectiveTypes.ReachPoint, points: far), second = Objective(MissionObjectiveTypes.ReachPoint, points: reached);
			m.missionObjectives = new[] { first, second };
			Assert.Equal(MissionStatus.MissionInProgress, m.Status);
			Assert.Equal(MissionObjectiveStatus.InProgress, second.status);
			// Once first points at the captain, one Status read marks first Succeeded but still
			// reports in progress. Only the next read, which now checks second, reports the win,
			// so each read moves on by one objective.
			first.points = new[] { captain.gameObject };
			Assert.Equal(MissionStatus.MissionInProgress, m.Status);
			Assert.Equal(MissionObjectiveStatus.Succeeded, first.status);
			Assert.Equal(MissionStatus.MissionSucceded, m.Status);
			// Turned off again before the table, whose rows are judged one at a time.
			m.checkSequentially = false;

			// Each row, in round 1: what happens first, the objective, roundsLimit, whether it is won, whether it is lost.
			Action killEnemyTank = () => enemyTank.TakeDamage(1000), killTank = () => tank.TakeDamage(1000);
			// killEnemies comes late in the table, after the rows that need living enemies.
			Action killEnemies = () => ai.Units.ForEach(u => u.TakeDamage(1000));
			Action razePlant = () => plant.TakeDamage(1000), razeOutpost = () => outpost.TakeDamage(1000);
			// In round 1 a limit of 1 turns an unfinished objective into lost, while 0 or 5 do
			// not: KillAll is lost with limit 1 and neutral with 0. Acts persist, so the second
			// DontLetReachPoint row counts as won only because the enemy tank died one row
			// earlier. Likewise KillAll, Survive, SaveAtLeastOneUnit and Caravan turn to won only
			// after killEnemies.
			var rows = new (Action act, MissionObjective o, int limit, bool won, bool lost)[]
			{
				(null, Objective(MissionObjectiveTypes.KillAll), 0, false, false),
				(null, Objective(MissionObjectiveTypes.KillAll), 1, false, true),
				(null, Objective(MissionObjectiveTypes.KillUnit, new[] { enemyTank }), 0, false, false),
				(null, Objective(MissionObjectiveTypes.KillUnit, new[] { enemyTank }), 1, false, true),
				(null, Objective(MissionObjectiveTypes.Survive), 0, false, false),
				(null, Objective(MissionObjectiveTypes.SaveAllUnits), 1, false, false),
				(null, Objective(MissionObjectiveTypes.ReachPoint, points: reached), 1, true, false),
				(null, Objective(MissionObjectiveTypes.ReachPoint, points: far), 5, false, false),
				(null, Objective(MissionObjectiveTypes.ReachPoint, points: far), 1, false, true),
				(null, Objective(MissionObjectiveTypes.CaptureFlag, points: reached), 1, false, false),
				(null, Objective(MissionObjectiveTypes.CaptureCube, points: far), 1, false, true),
				// Caravan: won when no enemy unit without damage (a transport; the support unit counts) lives.
				(null, Objective(MissionObjectiveTypes.Caravan, points: far), 0, false, false),
				(null, Objective(MissionObjectiveTypes.DontLetReachPoint, new[] { enemyTank }, far), 0, false, false),
				(null, Objective(MissionObjectiveTypes.DestroyBuilding, buildings: new[] { plant }), 0, false, false),
				(null, Objective(MissionObjectiveTypes.SaveAllBuildings), 1, false, false),
				(killEnemyTank, Objective(MissionObjectiveTypes.KillUnit, new[] { enemyTank }), 1, true, false),
				(null, Objective(MissionObjectiveTypes.DontLetReachPoint, new[] { enemyTank }, far), 0, true, false),
				(razePlant, Objective(MissionObjectiveTypes.DestroyBuilding, buildings: new[] { plant }), 0, true, false),
				(killTank, Objective(MissionObjectiveTypes.SaveAllUnits), 0, false, true),
				(null, Objective(MissionObjectiveTypes.SaveAtLeastOneUnit), 0, false, false),
				(razeOutpost, Objective(MissionObjectiveTypes.SaveAllBuildings), 0, false, true),
				(null, Objective(MissionObjectiveTypes.SaveAtLeastOneBuilding), 0, false, true),
				(killEnemies, Objective(MissionObjectiveTypes.KillAll), 0, true, false),
				(null, Objective(MissionObjectiveTypes.Survive), 0, true, false),
				(null, Objective(MissionObjectiveTypes.SaveAtLeastOneUnit), 0, true, false),
				(null, Objective(MissionObjectiveTypes.Caravan, points: far), 0, true, false),
			};
			for (int i = 0; i < rows.Length; i++)
			{
				if (rows[i].act != null)
				{
					rows[i].act();
					// One second of frames lets deaths and demolitions register before the
					// objective is judged.
					Player.Run(1f);
				}
				// Set before each check, because the result depends on it.
				m.roundsLimit = rows[i].limit;
				// The message names the row index, so a failure points at its tuple.
				Assert.True(rows[i].won == m.IsMissionObjectiveSucceeded(rows[i].o), "row " + i + " won");
				Assert.True(rows[i].lost == m.IsMissionObjectiveFailed(rows[i].o), "row " + i + " lost");
			}
		}

		[Fact]
		public void AWinKeepsTheBestStarsPaysAndNextGoesToTheFollowingMission()
		{
			// Missions 1-3 won; mission 2 replayed on Hard: three stars instead of one, no first-win bonus.
			StartMission(2, MissionDifficulty.Hard, MissionState.ThreeStar, MissionState.OneStar, MissionState.OneStar);
			SceneManager.Instance.factions[1].Units.ForEach(u => u.TakeDamage(1000));
			Player.Run(1f);
			int money = GameSettings.Instance.Money;
			Assert.False(Mission.Instance.CheckMissionStatus());
			// Waits up to 30 one-second runs for the result screen to be active.
			for (int i = 0; i < 30 && (ResultScreen.Instance == null || !ResultScreen.Instance.gameObject.activeInHierarchy); i++)
				Player.Run(1f);
			string screen = Run("show");
			Assert.Contains("Title - You Win", screen);
			Assert.Contains("Star0, Star1, Star2", screen);
			Assert.Equal(MissionState.ThreeStar, GameSettings.Instance.GetMissionState("mission2"));
			Assert.False(GameSettings.Instance.IsSavedGameState);
			float bonus = PlayerPrefs.GetFloat("achivementBonus");
			// Money grows by the Hard reward winMoney[2], scaled by the bonus percent and
			// truncated; for example, a reward of 250 with a 1% bonus adds (int)(250*1.01) = 252.
			Assert.Equal(money + (int)(Mission.Instance.winMoney[2] * (1 + bonus / 100f)), GameSettings.Instance.Money);
			// Reading back from storage shows the new total was saved, not only held in memory.
			PlayerPrefs.Reload();
			Assert.Equal(GameSettings.Instance.Money, PlayerPrefs.GetInt("money"));

			Run("click Next");
			Assert.Equal("SelectMission", Application.loadedLevelName);
			// CurMissionIndex is zero-based: after mission2, index 2 means mission3.
			Assert.Equal(2, MissionsInfo.CurMissionIndex);
		}

		[Fact]
		public void AFirstWinPaysItsBonusThoughTheNextMissionNeedsMoreStars()
		{
			// Missions 1-12 won with 22 stars; mission 13 won on Easy makes 23, and mission 14 needs 24.
			MissionState[] won = Enumerable.Repeat(MissionState.TwoStar, 10).Concat(new[] { MissionState.OneStar, MissionState.OneStar }).ToArray();
			FreshStart();
			for (int m = 0; m < won.Length; m++)
				GameSettings.Instance.SetMissionState("mission" + (m + 1), won[m]);
			Run("click Play");
			// Zero-based index 12 is mission 13.
			MissionsInfo.CurMissionIndex = 12;
			LoadBattle(13, UnitClassType.Fighter, UnitClassType.MeleeTank, UnitClassType.Airplane, UnitClassType.RangeTank, UnitClassType.Arta);
			// The list is copied first, because units can leave it as they die.
			SceneManager.Instance.factions[1].Units.ToArray().ToList().ForEach(u => u.TakeDamage(1000));
			Player.Run(1f);
			int money = GameSettings.Instance.Money;
			Assert.False(Mission.Instance.CheckMissionStatus());
			for (int i = 0; i < 30 && (ResultScreen.Instance == null || !ResultScreen.Instance.gameObject.activeInHierarchy); i++)
				Player.Run(1f);
			Player.Run(4f);
			string screen = Run("show");
			Assert.Contains("Title - You Win", screen);
			float bonus = PlayerPrefs.GetFloat("achivementBonus");
			// A first win adds winMoneyBonus to the Easy reward winMoney[0] before the bonus
			// percent is applied.
			Assert.Equal(money + (int)((Mission.Instance.winMoney[0] + Mission.Instance.winMoneyBonus) * (1 + bonus / 100f)), GameSettings.Instance.Money);
			// Next must be missing from the buttons, since 23 stars fall short of the 24 that
			// mission 14 needs.
			Assert.DoesNotMatch("buttons:.* Next", screen);
		}
	}
}
