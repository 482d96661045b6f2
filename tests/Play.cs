using System;
using System.IO;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;

namespace CosmoBattles.Tests
{
	// What the tests do as a player of the start does: start the program, type commands, play a battle.
	static class Play
	{
		// The program started on a fresh PlayerPrefs file holding these "key=value" ints: StartScene.
		public static void FreshStart(params string[] prefs)
		{
			// A new temp file on every start, so no keys from an earlier test reach this one.
			// Reload must come after it so the prefs are read from the new file.
			Environment.SetEnvironmentVariable("COSMOBATTLES_PREFS", Path.GetTempFileName());
			PlayerPrefs.Reload();
			// Set after Reload and before Boot, so the boot reads them. An entry without '=' or
			// with a non-int value throws here.
			foreach (string c in prefs)
				PlayerPrefs.SetInt(c.Split('=')[0], int.Parse(c.Split('=')[1]));
			Game.Boot();
		}

		// One typed command; what it printed.
		public static string Run(string command)
		{
			StringWriter output = new StringWriter();
			Commands.Execute(command, output);
			return output.ToString();
		}

		// Mission n loaded now with that squad (a Fighter captain and a MeleeTank when none is given), until the
		// player's turn; the captain.
		public static Unit LoadBattle(int n, params UnitClassType[] squad)
		{
			// This must be set before the scene loads, since the scene builds the squad from it.
			SceneManager.selfUnitsType = squad.Length > 0 ? squad : new[] { UnitClassType.Fighter, UnitClassType.MeleeTank };
			Player.LoadSceneNow("mission" + n);
			Player.Run(8f);
			// Faction 0 is the player's side and its first unit is the captain.
			return SceneManager.Instance.factions[0].Units[0];
		}

		// A fresh start with these mission states, SelectMission once (it rebuilds the last won mission), then mission n
		// on that difficulty, until the player's turn.
		public static void StartMission(int n, MissionDifficulty difficulty, params MissionState[] states)
		{
			FreshStart();
			for (int m = 0; m < states.Length; m++)
				GameSettings.Instance.SetMissionState("mission" + (m + 1), states[m]);
			Run("click Play");
			// The mission index is zero-based, so mission n is n - 1. It is set after Play so that
			// SelectMission's rebuild does not overwrite it.
			MissionsInfo.CurMissionIndex = n - 1;
			MissionsInfo.CurMissionDifficulty = difficulty;
			LoadBattle(n);
			Xunit.Assert.True(InputManager.Instance.EnableMovingInput);
		}

		// The program started again on the same PlayerPrefs, then Continue on the main menu.
		public static void RestartAndContinue()
		{
			// No new temp file here, so the boot sees what the last session saved.
			PlayerPrefs.Reload();
			Game.Boot();
			Run("click Continue");
			Player.Run(8f);
		}

		// Taps map cell p and lets what it starts play out for that long.
		public static void Tap(Point p, float seconds = 4f)
		{
			Run("tap " + p.X + " " + p.Y);
			Player.Run(seconds);
		}

		// End Turn, then the other side's turn until the player's next one, and 2 s more.
		public static void EndTurn()
		{
			int round = SceneManager.Instance.RoundId;
			Run("click EndTurn");
			// Waits at most 60 simulated seconds. If the player's turn never comes back, the
			// caller's asserts fail instead of the test hanging.
			for (int i = 0; i < 60 && !(SceneManager.Instance.RoundId > round && InputManager.Instance.EnableMovingInput); i++)
				Player.Run(1f);
			Player.Run(2f);
		}
	}
}
