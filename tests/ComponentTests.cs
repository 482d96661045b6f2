/*
 * Boots mission2 through LevelLoader and checks two behaviours that need a live scene. The first
 * is that the music moves from the battle track to the menu track and fades to the volume setting,
 * while the kept singletons stay single across the scene change. The second is that the
 * PerformanceTest buttons switch the units and the ground off and back on.
 */
using System;
using UnityEngine;
using melritec.unity.cosmo;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The scene components that only run where a scene holds them: the kept singletons, LevelLoader, the music, PerformanceTest.
	public class ComponentTests
	{
		/// <summary>
		/// selfUnitsType is set before LoadLevel so the battle is built with this squad; eight
		/// seconds of frames leave time for the load before the scene name is checked.
		/// </summary>
		static void Battle()
		{
			FreshStart();
			SceneManager.selfUnitsType = new[] { UnitClassType.Fighter, UnitClassType.MeleeTank };
			LevelLoader.Instance.LoadLevel("mission2");
			Player.Run(8f);
			Assert.Equal("mission2", Application.loadedLevelName);
		}

		static void AssertOne(Type type)
		{
			Assert.Single(UnityEngine.Object.FindObjectsOfType(type));
		}

		[Fact]
		public void SingletonsAreMadeOnceAndTheMusicFollowsTheScenes()
		{
			Battle();
			Assert.False(Music.Instance.isPlay());
			Assert.True(Effects.Instance.MainMusic.isPlaying);

			Run("click Pause");
			Run("click Missions");
			Assert.Equal("SelectMission", Application.loadedLevelName);
			Assert.True(Music.Instance.isPlay());
			// The menu music fades in up to the music volume setting, and no further.
			Player.Run(12f);
			// Compared to four decimal places, so a fade that settles on the setting passes
			// despite float rounding.
			Assert.Equal(GameSettings.soundVolume, Music.Instance.GetComponent<AudioSource>().volume, 4);
			// Each kept object must exist exactly once after the battle-to-menu switch.
			foreach (Type t in new[] { typeof(GameSettings), typeof(LevelLoader), typeof(Music), typeof(Versions), typeof(PrefabsLibrary) })
				AssertOne(t);
		}

		[Fact]
		public void PerformanceTestSwitchesUnitsAndGroundOffAndOn()
		{
			Battle();
			Unit captain = SceneManager.Instance.factions[0].Units[0];
			Run("click OffUnits");
			Run("click OffGround");
			Assert.False(captain.gameObject.activeSelf);
			Assert.Null(GameObject.Find("Ground"));

			// The same two clicks restore what the first pair switched off, so each button
			// toggles.
			Run("click OffUnits");
			Run("click OffGround");
			Assert.True(captain.gameObject.activeSelf);
			Assert.NotNull(GameObject.Find("Ground"));
		}
	}
}
