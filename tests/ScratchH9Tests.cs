using System;
using System.IO;
using System.Linq;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;
using Xunit;
using Xunit.Abstractions;

namespace CosmoBattles.Tests
{
	public class ScratchH9Tests
	{
		ITestOutputHelper o;
		public ScratchH9Tests(ITestOutputHelper o) { this.o = o; }
		static string Run(string c) { var w = new StringWriter(); Commands.Execute(c, w); return w.ToString(); }

		void Scenario(int won, int play, MissionState st = MissionState.ThreeStar)
		{
			Environment.SetEnvironmentVariable("COSMOBATTLES_PREFS", Path.GetTempFileName());
			PlayerPrefs.Reload();
			Game.Boot();
			for (int m = 1; m <= won; m++) GameSettings.Instance.SetMissionState("mission" + m, m <= 2 && st == MissionState.TwoStar ? MissionState.OneStar : st);
			Run("click Play");
			o.WriteLine("lastwin " + MissionsInfo.LastWinMissionIndex + " stars " + GameSettings.Instance.Stars);
			MissionsInfo.CurMissionIndex = play - 1;
			MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
			SceneManager.selfUnitsType = new[] { UnitClassType.Fighter, UnitClassType.MeleeTank };
			Player.LoadSceneNow("mission" + play);
			Player.Run(8f);
			foreach (Unit u in SceneManager.Instance.factions[1].Units.ToList()) u.TakeDamage(1000);
			Player.Run(1f);
			o.WriteLine("check " + Mission.Instance.CheckMissionStatus() + " status " + Mission.Instance.Status + " cur " + MissionsInfo.CurMissionIndex + " lastwin " + MissionsInfo.LastWinMissionIndex);
			Player.Run(3f);
			if (ResultScreen.Instance == null) { o.WriteLine("achive deferred"); Mission.Instance.ShowResultScreen(); Player.Run(2f); }
			string s = Run("show");
			o.WriteLine(s.Substring(0, s.IndexOf("music")));
			o.WriteLine("money " + GameSettings.Instance.Money);
			Run("click Next");
			Player.Run(2f);
			s = Run("show");
			o.WriteLine(s.Substring(s.IndexOf("MissionName")));
		}

		[Fact] public void A() { Scenario(1, 2); }
		[Fact] public void B() { Scenario(3, 2); }
		[Fact] public void C() { Scenario(12, 13, MissionState.TwoStar); }
	}
}
