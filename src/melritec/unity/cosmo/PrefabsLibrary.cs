/*
 * Keeps one persistent table of unit prefabs, card backgrounds, fonts and unit stat constants,
 * reachable through Instance. Awake groups the per-class arrays into jagged tables whose row is
 * the integer value of UnitClassType and whose column is the unit level, and stamps each prefab
 * with its level. The getters index these tables directly, using the player's current level from
 * GameSettings when no level is passed. The six-entry stat arrays share the column order health,
 * damage, range, move, ammo, restore, indexed by UnitInfoParams.
 */
using UnityEngine;
using melritec.unity.NGUI.UI;


namespace melritec.unity.cosmo
{
	public class PrefabsLibrary : MonoBehaviour
	{

		public static PrefabsLibrary Instance;

		public GameObject healthBarPrefab;
		public GameObject HitAnimationPrefab;
		public GameObject fxDestination;
		public GameObject fxEnemyDestination;

		public GameObject AchivePrefab;

		public GameObject Versions;

		public UIFont[] Fonts;
		public UIFont Chine;

		public GameObject[] artileryPrefabs;
		public GameObject[] heavyPrefabs;
		public GameObject[] rangePrefabs;
		public GameObject[] scoutPrefabs;
		public GameObject[] shturmPrefabs;
		public GameObject[] supportPrefabs;
		
		public GameObject[] artileryEnemyPrefabs;
		public GameObject[] heavyEnemyPrefabs;
		public GameObject[] rangeEnemyPrefabs;
		public GameObject[] scoutEnemyPrefabs;
		public GameObject[] shturmEnemyPrefabs;
		public GameObject[] supportEnemyPrefabs;
		public GameObject[] laserTuretEnemyPrefabs;
		public GameObject[] gunTuretEnemyPrefabs;
		public GameObject[] transportEnemyPrefabs;
		
		public Texture[] artileryBG;
		public Texture[] heavyBG;
		public Texture[] rangeBG;
		public Texture[] scoutBG;
		public Texture[] shturmBG;
		public Texture[] supportBG;

		GameObject[][] unitLibraryPrefabs;
		GameObject[][] unitEnemyLibraryPrefabs;
		Texture[][] unitsBG;

		/// <summary>
		/// Upper values per stat, in the same column order as unitInfoParamNames; SetMaxParamValue
		/// can change them at run time.
		/// </summary>
		int[] maxParamsValues = { 150,  80, 8, 8, 8, 100};
		
		string[] unitInfoParamNames = { "health",  "damage", "range", "move", "ammo", "restore"};

		/// <summary>
		/// Fraction of each base stat that is added as a bonus; range, move and restore get none.
		/// </summary>
		float[] baseBonusPercent ={
			0.1f,  0.05f, 0f, 0f, 0.5f, 0
		};
		
		int[][]captanBonus ={ // по типу юнита
			new int[]{5,0,1,0,0,0},
			new int[]{10,0,0,0,0,0},
			new int[]{10,0,0,0,0,0},
			new int[]{0,5,0,1,0,0},
			new int[]{0,0,1,0,1,0},
			new int[]{0,0,0,1,0,0}
		};

		/// <summary>
		/// Rows follow MissionDifficulty as Easy, Medium and Hard; only the damage column differs,
		/// at -30% or +30%.
		/// </summary>
		float[][] difficultyAIPercentBonus = {
			new float[]{0, - 0.3f, 0,0,0,0}, // Easy
			new float[]{0,0,0,0,0,0}, // Medium
			new float[]{0, 0.3f, 0,0,0,0}	// Hard
		};

		void Awake ()
		{
			Instance = this;
			
			// Survives scene loads, so Instance stays valid after the first scene.
			DontDestroyOnLoad (this);

			AtlasReplace ();

			// prefabs entries initialization
			
			unitLibraryPrefabs = new GameObject[][] {
				scoutPrefabs,
				heavyPrefabs,
				rangePrefabs,
				shturmPrefabs,
				artileryPrefabs,
				supportPrefabs
			};
			
			unitEnemyLibraryPrefabs = new GameObject[][] {
				scoutEnemyPrefabs,
				heavyEnemyPrefabs,
				rangeEnemyPrefabs,
				shturmEnemyPrefabs,
				artileryEnemyPrefabs,
				supportEnemyPrefabs,
				laserTuretEnemyPrefabs,
				gunTuretEnemyPrefabs,
				transportEnemyPrefabs
			};
			
			unitsBG = new Texture[][] {
				scoutBG,
				heavyBG,
				rangeBG,
				shturmBG,
				artileryBG,
				supportBG
			};

			// Sets each prefab's level to its position in its row, so level j of a class is the
			// prefab at index j.
			for (int i = 0; i < unitLibraryPrefabs.Length; ++i)
				for (int j = 0; j < unitLibraryPrefabs[i].Length; ++j)
				{
				unitLibraryPrefabs[i][j].GetComponent<Unit>().level = j;
				unitEnemyLibraryPrefabs[i][j].GetComponent<Unit>().level = j;
				}
		}
		
		public void AtlasReplace()
		{
			// For Chinese, every listed font is redirected to the Chine font; otherwise each font
			// points back at itself, which undoes an earlier redirect when this is called again.
			if (LocalizationManager.CurrentLanguage == (int)LocalizationManager.Languages.zh) {
				for (int i = 0; i < Fonts.Length; ++i)
					Fonts[i].replacement = Chine;
			} else {
				for (int i = 0; i < Fonts.Length; ++i)
					Fonts[i].replacement = Fonts[i];
			}
		}

		public GameObject GetUnitPrefab( UnitClassType pType )
		{
			return unitLibraryPrefabs [(int)pType] [GameSettings.Instance.GetUnitLevel (pType)];
		}

		public GameObject GetUnitPrefab( UnitClassType pType, int level, Faction fact = Faction.User )
		{
			// The AI faction reads the enemy table, which has turret and transport rows beyond the
			// six player classes.
			if (fact == Faction.AI)
				return unitEnemyLibraryPrefabs [(int)pType] [level];
			return unitLibraryPrefabs [(int)pType] [level];
		}

		public Texture GetUnitBG( UnitClassType pType )
		{
			return unitsBG [(int)pType] [GameSettings.Instance.GetUnitLevel (pType)];
		}

		public Texture GetUnitBG( UnitClassType pType, int level )
		{
			return unitsBG [(int)pType] [level];
		}

		public int GetMaxParamValue( UnitInfoParams param )
		{
			return maxParamsValues[(int)param];
		}

		public void SetMaxParamValue( int index, int param)
		{
			maxParamsValues[index] = param;
		}
		
		public string GetLocalizationParamName( UnitInfoParams param )
		{
			return LocalizationManager.GetText (unitInfoParamNames[(int)param]);
		}

		public string GetParamName( UnitInfoParams param )
		{
			return unitInfoParamNames[(int)param];
		}

		public int[] GetCapitanAndBaseBonuses ( Unit unit )
		{
			// Only Support units contribute a restore value, read from their HealUnit.
			int addHP = unit.unitType == UnitClassType.Support ? unit.GetComponent<HealUnit>().addHP : 0;

			int[] bonuses = new int[]{unit.health, unit.damage, unit.shootRadius, unit.moveRadius, unit.ammo, addHP};

			int[] cBonuses = Instance.GetCaptanBonuses(unit.unitType);

			for (int i=0; i< baseBonusPercent.Length; ++i)
				bonuses[i] = (int)(bonuses[i] * baseBonusPercent[i]) + cBonuses[i];

			return bonuses;
		}
		
		public int[] GetCaptanBonuses ( UnitClassType pType )
		{
			// Returns the stored row itself, so any change a caller makes alters the table.
			return captanBonus [(int)pType];
		}

		public float[] GetDifficultyAIPercentBonus ( MissionDifficulty pDiffType )
		{
			return difficultyAIPercentBonus [ (int) pDiffType ];
		}

	}
}
