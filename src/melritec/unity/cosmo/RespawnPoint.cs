/*
 * Decides each round whether this spawn point should produce its unit. It uses a start round,
 * optional guard units of which at least one must still be alive, and a spawn condition with a
 * countdown kept in nextSpawn. Its map cell comes from an attached Unit when there is one and
 * otherwise from the Tile, and Start marks that cell as a respawn spot. RestoreSavedState puts
 * back the condition and countdown from a save.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
	public class RespawnPoint : MonoBehaviour
	{
		public Faction faction;

		public GameObject unitToSpawn;
		public SpawnCondition spawnCondition;
		public int startingFrom;
		public int unitsToBalance;
		public GameObject[] unitsToCheckAlive;
		public MissionDifficulty difficulty;
		public bool DefendNearestBuilding;

		/*
		 * Would be spawned next round if not zero
		 * 
		 * 	Once			- disabled at start 
		 * 	EachRound		- always enabled
		 *  OneRound		- next round enabled
		 *  TwoRounds		- once in two rounds
		 *  ThreeRounds		- once in three rounds
		 *  BalanceTwoRounds		- spawn if natural spawning less than unitsToBalance for at least two rounds
		 *  Damaged			- spawn if more than half hp damage 
		 */
		int						nextSpawn;
		Unit							unitInstance;
		private Unit 					unit;
		private Tile					tileInstance;
		private Unit[]					unitsToCheck;
		
		public bool lockUnit;

		public Point MapPoint
		{
			// An attached Unit's position wins; if the Tile was not yet fetched, for example when
			// this is read before Start, the components are looked up on demand.
			get { 
				if( unit != null )
					return unit.MapPosition;
				
				if( tileInstance == null ) 
				{ 
					UpdateStart();
				}
				
				return tileInstance.MapPosition;
			}
		}
		
		public Unit UnitInstance { get { return unitInstance; } set { unitInstance = value; } }

		public bool IsUseless { get { return spawnCondition == SpawnCondition.Never; } }

		public int NextSpawn { get { return nextSpawn; } }

		void Start()
		{
			tileInstance = GetComponent<Tile>();
			unit = GetComponent<Unit>();
			nextSpawn = 0;
			
			MapManager.Instance.SetMiscBusy( MapPoint, MiscType.RespawnPoint );
			
			if( unitsToCheckAlive != null && unitsToCheckAlive.Length > 0 )
			{
				unitsToCheck = new Unit[unitsToCheckAlive.Length];
				
				int i = 0;
				foreach( GameObject check in unitsToCheckAlive )
				{
					// Missing entries are logged and skipped, so the slots at the end of
					// unitsToCheck stay null.
					if( check != null )
						unitsToCheck[i++] = check.GetComponent<Unit>();
					else
						Log.error("Unspecified unit in respawn point: {0}", MapPoint );
				}
			}
		}

		public void UpdateStart()
		{
			tileInstance			= GetComponent<Tile>();
			unit 					= GetComponent<Unit>();
			nextSpawn				= 0;
		}

		public bool UpdateRespawn( int currentRound ) // returns true if unit should be spawned
		{
			// Spawning begins only after round startingFrom, never on it. The guard check then
			// blocks every condition once all listed units are gone.
			if( currentRound > startingFrom )
			{
				if ( unitsToCheck != null && unitsToCheck.Length > 0 )
					if ( !Unit.IsAnyUnitsAlive( unitsToCheck ) )
						return false;

				switch( spawnCondition )
				{
					case SpawnCondition.Once:
					case SpawnCondition.EachRound:
					case SpawnCondition.OneRound:
					case SpawnCondition.TwoRounds:
					case SpawnCondition.ThreeRounds:
						// The countdown starts at 0, so the first eligible round spawns. It is
						// then reset to the condition's integer value, and Once is first turned
						// into Never so it cannot fire again through this case.
						if( --nextSpawn <= 0 )
						{
							if ( spawnCondition == SpawnCondition.Once )
								spawnCondition = SpawnCondition.Never;
							nextSpawn = (int)spawnCondition;
							return true;
						}
						break;
					
					case SpawnCondition.BalanceThreeRounds:
					case SpawnCondition.BalanceTwoRounds:
					case SpawnCondition.BalanceOneRound:
					case SpawnCondition.BalanceEachRound:
					{
						// Balance conditions skip the round while the faction has more living
						// units than unitsToBalance. Otherwise the countdown is post-decremented
						// and, on a spawn, reset to the absolute condition value minus 3.
						if ( SceneManager.Instance.factions [(int)faction].AliveUnitsCount > unitsToBalance )
							break;

						if ( nextSpawn-- <= 0 )
						{
							nextSpawn = Mathf.Abs ((int)spawnCondition) - 3;
							return true;
						}
					}
						break;

					case SpawnCondition.Damaged:
						// Needs a Unit on this object: it spawns every round while that unit is
						// hurt and alive, and turns into Never once the unit is dead.
						if( unit != null && unit.CurHealth < unit.health )
						{
							if( !unit.IsDead )
								return true;
							else
								spawnCondition = SpawnCondition.Never;
						}
						break;
				}
			}
			
			return false;
		}
		
		public void RestoreSavedState( SpawnCondition pSpawnCondition, int pNextSpawn )
		{
			spawnCondition = pSpawnCondition;
			nextSpawn = pNextSpawn;
		}
	}
}
