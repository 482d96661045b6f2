using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.achivements;
using melritec.unity.NGUI.Use;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// Achievements in mission2, where the player's Fighter captain finishes off a weakened enemy.
	public class AchievementTests
	{
		// The Fighter moves to (4,3) and shoots the enemy MeleeTank at (7,2), left with 1 health.
		static void KillTheTank()
		{
			Unit tank = (Unit)MapManager.Instance.GetObjectByCellIndex(new Point(7, 2));
			// Leaves exactly 1 health, so the Fighter's shot kills whatever its damage roll.
			tank.TakeDamage(tank.CurHealth - 1);
			Player.Run(3f);
			Tap(new Point(4, 3), 2f);
			// No frames run after the shot; each caller runs its own, so the banners that follow
			// are not missed.
			Run("tap 7 2");
		}

		// Runs frames for that long and returns the banners seen, in order.
		static List<string> Banners(float seconds)
		{
			List<string> seen = new List<string>();
			// Game time moves by fixedStep per frame, so 3 seconds here are 90 frames of 1/30 s.
			for (float end = Time.time + seconds; Time.time < end; Player.Frame())
				foreach (AchivementManager m in UnityEngine.Object.FindObjectsOfType(typeof(AchivementManager)))
					if (!seen.Contains(m.name_.text))
						seen.Add(m.name_.text);
			return seen;
		}

		[Fact]
		public void FirstKillPopsPrivateOnceAndTheScreenListsItOpened()
		{
			FreshStart();
			LoadBattle(2);
			KillTheTank();
			Player.Run(3f);
			Assert.Contains("AchiveName: Private", Run("show"));
			// Input is held while the banner is up and comes back once the stack is empty.
			Assert.False(InputManager.Instance.EnableMovingInput);
			Player.Run(5f);
			Assert.Empty(Achivement.Instance.achivStack);
			Assert.True(InputManager.Instance.EnableMovingInput);

			// A second kill counts on but neither opens it again nor adds its 1% again.
			SceneManager.Instance.factions[1].Units[0].TakeDamage(1000);
			Assert.Empty(Banners(3f));
			Assert.Equal(2, PlayerPrefs.GetInt("killedUnits"));
			Assert.Equal(1f, PlayerPrefs.GetFloat("achivementBonus"));

			Player.LoadSceneNow("Achivement");
			Player.Run(1f);
			string screen = Run("show");
			Assert.DoesNotContain("Achivement1/Progress", screen);
			Assert.Contains("Achivement2/Progress: 4%", screen);
			// The newline keeps "Opened1: 10" or "Bonus1: 12%" from matching.
			Assert.Contains("Opened1: 1\n", screen);
			Assert.Contains("Bonus1: 1%\n", screen);
			Run("key escape");
			Assert.Equal("StartScene", Application.loadedLevelName);
		}

		[Fact]
		public void ThreeAtOnceShowInTurnThenTheResultPaysTheirBonus()
		{
			// The other enemies fall first; the winning kill is the 10th by a fighter and by the captain, and brings
			// the money earned to 10000.
			FreshStart("killedUnits=1", "m_killedUnitsWithFighter=9", "m_killedUnitsWithCaptain=9", "m_g=9800");
			LoadBattle(2);
			// Walks a copy, so units leaving the list as they die do not break the loop.
			foreach (Unit u in SceneManager.Instance.factions[1].Units.ToArray())
				if (u.MapPosition != new Point(7, 2))
					u.TakeDamage(1000);
			KillTheTank();
			// The three come one at a time in this order; 16 seconds leaves room for all of them.
			Assert.Equal(new[] { "Ace", "Rich", "Leader" }, Banners(16f));
			Assert.Empty(Achivement.Instance.achivStack);
			Assert.Equal(6f, PlayerPrefs.GetFloat("achivementBonus"));

			Player.Run(2f);
			Assert.NotNull(ResultScreen.Instance);
			Assert.Contains("StatValue(Clone): 6%", Run("show"));
			// Only the mission money takes the 6%: 1000 pays 1060, and the cast drops any
			// fraction.
			int kills = 4 * Mission.Instance.moneyForKilledEnemy;
			Assert.Equal(kills + (int)(Mission.Instance.CalcMissionMoney() * 1.06f), GameSettings.Instance.Money);
		}

		// Mission 6 (behind the test version's cap) offers all six classes: each raised twice, to the top level.
		[Fact]
		public void UpgradingEveryUnitToTheTopOpensChiefEngineer()
		{
			// 5400 pays for all twelve upgrades with nothing left, as the money check below shows.
			FreshStart("money=5400", "GUITutorialState=1");
			for (int m = 1; m <= 5; m++)
				GameSettings.Instance.SetMissionState("mission" + m, MissionState.OneStar);
			// Indexes count from 0, so 5 is mission 6.
			MissionsInfo.CurMissionIndex = 5;
			Player.LoadSceneNow("ChooseUnitsScene");
			Player.Run(1f);
			List<string> seen = new List<string>();
			foreach (string type in new[] { "Airplane", "MeleeTank", "RangeTank", "Fighter", "Arta", "Support" })
			{
				Run("tap " + type);
				Run("click Upgrade");
				Run("click Upgrade");
				// Banners are gathered after each type, so the list keeps the order they opened
				// in.
				seen.AddRange(Banners(1f));
			}
			Assert.Equal(0, GameSettings.Instance.Money);
			Assert.Equal(new[] { "Engineer", "Chief Engineer" }, seen);
			Player.LoadSceneNow("Achivement");
			Player.Run(1f);
			Assert.DoesNotContain("Achivement9/Progress", Run("show"));
		}

		// Mission 4's hostage: locked, grey and out of reach until its prison goes down, also after Continue.
		[Fact]
		public void FreeingTheHostageMakesItPlayableAndOpensLiberator()
		{
			FreshStart();
			for (int m = 1; m <= 3; m++)
				GameSettings.Instance.SetMissionState("mission" + m, MissionState.OneStar);
			MissionsInfo.CurMissionIndex = 3;
			LoadBattle(4, UnitClassType.MeleeTank, UnitClassType.RangeTank, UnitClassType.Fighter);
			EndTurn();
			// Everything below runs on the restored game, so the lock and the grey icon come from
			// the save.
			RestartAndContinue();
			// The three chosen units come first; the hostage is the fourth.
			Unit hostage = SceneManager.Instance.factions[0].Units[3];
			UnitView icon = UIController.Instance.GetLastIcon();
			Assert.Equal(Battle.HostageCell, hostage.MapPosition);
			Assert.True(hostage.LockUnit);
			Assert.Equal(Color.gray, icon.BG.GetComponent<UITexture>().color);
			Run("tap 5 5");
			// While it is locked, a tap on its cell does not select it.
			Assert.NotSame(hostage, InputManager.Instance.GetSelectedUnit());

			Building prison = GameObject.Find("Prison").GetComponent<Building>();
			prison.TakeDamage(1000, 0f);
			Assert.Equal(new[] { "Liberator" }, Banners(6f));
			Assert.False(hostage.LockUnit);
			Assert.True(icon.collider.enabled);
			Run("tap 5 5");
			Assert.Same(hostage, InputManager.Instance.GetSelectedUnit());
		}

		[Fact]
		public void ABuildingDestroyedByTheSquadCounts()
		{
			FreshStart();
			LoadBattle(2);
			Building plant = (Building)SceneManager.Instance.factions[1].Buildings[0];
			// i climbs by 5 as health falls by 5, so the loop stops near half: 150 ends at 75. The
			// squad's shot then destroys it, so the kill is the squad's.
			for (int i = 5; i < plant.CurHealth; i += 5)
				plant.TakeDamage(5, 0f);
			Player.Run(3f);
			Tap(new Point(5, 5), 2f);
			Tap(plant.MapPosition, 5f);
			Assert.True(plant.IsDead);
			Assert.Equal(1, PlayerPrefs.GetInt("m_building"));
		}
	}
}
