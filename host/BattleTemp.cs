// TEMPORARY (H6): placeholders until H7's host/Battle*.cs land; H7 deletes this file.
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.NGUI.UI;

namespace CosmoBattles.Host
{
	public static class Battle
	{
		public static void Build(int n)
		{
		}
	}

	public static class BattlePrefabs
	{
		static GameObject library;

		public static GameObject PrefabsLibrary()
		{
			if (library == null)
				library = CosmoBattles.Host.Build.Prefab(() =>
				{
					GameObject go = CosmoBattles.Host.Build.Obj("PrefabsLibraryGO");
					PrefabsLibrary p = go.AddComponent<PrefabsLibrary>();
					p.Fonts = new UIFont[0];
					p.artileryPrefabs = p.heavyPrefabs = p.rangePrefabs = p.scoutPrefabs = p.shturmPrefabs = p.supportPrefabs = new GameObject[0];
					p.artileryEnemyPrefabs = p.heavyEnemyPrefabs = p.rangeEnemyPrefabs = p.scoutEnemyPrefabs = p.shturmEnemyPrefabs = p.supportEnemyPrefabs = new GameObject[0];
					p.laserTuretEnemyPrefabs = p.gunTuretEnemyPrefabs = p.transportEnemyPrefabs = new GameObject[0];
					p.AchivePrefab = CosmoBattles.Host.Build.Obj("AchivePrefab");
					p.Versions = CosmoBattles.Host.Build.Obj("Versions");
					Versions v = p.Versions.AddComponent<Versions>();
					v.TestVesrion = true;
					v.MissionsOpen = 5;
					return go;
				});
			return library;
		}
	}
}
