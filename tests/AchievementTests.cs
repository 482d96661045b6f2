using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.achivements;
using CosmoBattles.Host;
using Xunit;

namespace CosmoBattles.Tests
{
	// Achievements in mission2 (a Fighter captain and a MeleeTank): the Fighter kills the weakened enemy MeleeTank.
	public class AchievementTests
	{
		// Boots on a PlayerPrefs file holding these counters and lets the Fighter kill the MeleeTank at (7,2);
		// with `last` the other enemies are killed first, so this kill wins the mission.
		static void KillTheTank(bool last, params string[] counters)
		{
			Environment.SetEnvironmentVariable("COSMOBATTLES_PREFS", Path.GetTempFileName());
			PlayerPrefs.Reload();
			foreach (string c in counters)
				PlayerPrefs.SetInt(c.Split('=')[0], int.Parse(c.Split('=')[1]));
			Game.Boot();
			SceneManager.selfUnitsType = new[] { UnitClassType.Fighter, UnitClassType.MeleeTank };
			Player.LoadSceneNow("mission2");
			Player.Run(8f);
			Unit tank = (Unit)MapManager.Instance.GetObjectByCellIndex(new Point(7, 2));
			foreach (Unit u in SceneManager.Instance.factions[1].Units.ToArray())
				if (u == tank || last)
					u.TakeDamage(u == tank ? u.CurHealth - 1 : 1000);
			Player.Run(3f);
			Run("tap 4 3");
			Player.Run(2f);
			Run("tap 7 2");
		}

		static string Run(string command)
		{
			StringWriter output = new StringWriter();
			Commands.Execute(command, output);
			return output.ToString();
		}

		// Runs frames for that long and returns the banners seen, in order.
		static List<string> Banners(float seconds)
		{
			List<string> seen = new List<string>();
			for (float end = Time.time + seconds; Time.time < end; Player.Frame())
				foreach (AchivementManager m in UnityEngine.Object.FindObjectsOfType(typeof(AchivementManager)))
					if (!seen.Contains(m.name_.text))
						seen.Add(m.name_.text);
			return seen;
		}

		[Fact]
		public void FirstKillPopsPrivateOnceAndTheScreenListsItOpened()
		{
			KillTheTank(false);
			Player.Run(3f);
			Assert.Contains("AchiveName: Private", Run("show"));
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
			Assert.Contains("Opened1: 1\n", screen);
			Assert.Contains("Bonus1: 1%\n", screen);
			Run("key escape");
			Assert.Equal("StartScene", Application.loadedLevelName);
		}

		[Fact]
		public void ThreeAtOnceShowInTurnThenTheResultPaysTheirBonus()
		{
			// The winning kill is the 10th by a fighter and by the captain and brings the money earned to 10000.
			KillTheTank(true, "killedUnits=1", "m_killedUnitsWithFighter=9", "m_killedUnitsWithCaptain=9", "m_g=9800");
			Assert.Equal(new[] { "Ace", "Rich", "Leader" }, Banners(16f));
			Assert.Empty(Achivement.Instance.achivStack);
			Assert.Equal(6f, PlayerPrefs.GetFloat("achivementBonus"));
			Assert.Equal(1, PlayerPrefs.GetInt("m_gOpen"));

			Player.Run(2f);
			Assert.NotNull(ResultScreen.Instance);
			Assert.Contains("StatValue(Clone): 6%", Run("show"));
			int kills = 4 * Mission.Instance.moneyForKilledEnemy;
			Assert.Equal(kills + (int)(Mission.Instance.CalcMissionMoney() * 1.06f), GameSettings.Instance.Money);
		}
	}
}
