using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{
	// Map bonuses of a battle: spawns them, lists those on the map, and counts the rounds until a taken one comes back
	public class BonusManager : BaseBonusManager
	{
		/// <summary>
		/// Set in Awake, so it points to the BonusManager that woke last.
		/// </summary>
		public static BonusManager Instance;

		// Bonuses lying on the map (BonusObjCount follows its Count)
		public static List<Bonus> BonusObjects = new List<Bonus>();

		// Bonus prefabs by BonusInfoType; each has a Bonus and a "Pickup_pickup" animation
		public GameObject[] bonusPrefabs;
		// Icons shown over the unit that got a bonus; each has a BonusInfo
		public GameObject[] bonusIcons;
		// Each keeps one bonus on the map; a taken one comes back SpawRoundDelay rounds later
		public List<SpawnController> SpawnControl = new List<SpawnController>();

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
			// New battle: no bonuses yet
			BonusObjects.Clear();
			BonusObjCount = 0;
		}

		private void Start()
		{
			// Rounds are counted once per player turn, at the end of the user faction's turn.
			SceneManager.Instance.factions[(int)Faction.User].OnEndTurn += CountRound;
			// Controllers that neither hold a bonus nor count (those of a restored game do) put theirs on the map
			foreach (SpawnController sp in SpawnControl.ToArray())
			{
				if (sp.ControlledBonus == null && sp.callBackRef == null)
				{
					ControllerSpawn(sp);
				}
			}
		}

		// Player's End Turn: controllers whose bonus was taken count one round (the restored ones count on the button)
		private void CountRound()
		{
			foreach (SpawnController sp in SpawnControl.ToArray())
			{
				// A taken bonus is no longer in BonusObjects. Contains(null) is false, so once
				// ControlledBonus is cleared the controller keeps counting every round.
				if (sp.callBackRef == null && !BonusObjects.Contains(sp.ControlledBonus as Bonus))
				{
					sp.ControlledBonus = null;
					sp.CurrentDelay += 1;
				}
			}
		}

		// Icon of a bonus kind
		public static GameObject GetObjectHasType(BonusInfoParam type)
		{
			foreach (GameObject icon in Instance.bonusIcons)
			{
				if (icon.GetComponent<BonusInfo>().Type == type)
				{
					return icon;
				}
			}
			// Every kind that can be shown needs an icon in bonusIcons; a missing one throws here.
			throw new System.ArgumentException("No bonus icon of type " + type);
		}

		// The Armageddon bonus: a blast at every unit it strikes (all but captains)
		public void Armageddon()
		{
			foreach (FactionManager faction in SceneManager.Instance.factions)
			{
				foreach (Unit unit in faction.Units)
				{
					if (!unit.isCaptain && !unit.IsDead)
					{
						// Each struck unit gets its own randomly picked explosion.
						GameObject effect = EffectDemage.Instance.explosionEffects[Random.Range(0, EffectDemage.Instance.explosionEffects.Length)];
						GameObject explosion = Instantiate(effect, unit.transform.position, Quaternion.identity) as GameObject;
						Destroy(explosion, explosion.GetComponent<ParticleSystem>().duration);
					}
				}
			}
			// One destroy sound plays for the whole blast, not one per unit.
			Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, Random.Range(0, Effects.Instance.DestroyUnit.Count));
		}

		// Put a bonus on a cell with its own controller; BonusInfoParam.Max hides a random one
		public Bonus Spawn(Point cell, BonusInfoType type, BonusInfoParam hide)
		{
			SpawnController sp = new SpawnController();
			sp.Type = type;
			SpawnControl.Add(sp);
			return Place(sp, cell, hide);
		}

		// Controller's bonus is due: put a random one on a free cell
		public void ControllerSpawn(SpawnController sp)
		{
			Place(sp, GeneratePosition(), BonusInfoParam.Max);
		}

		private Bonus Place(SpawnController sp, Point cell, BonusInfoParam hide)
		{
			// bonusPrefabs is indexed by the BonusInfoType value, so its order must follow that
			// enum.
			GameObject go = Instantiate(bonusPrefabs[(int)sp.Type], MapManager.Instance.GetPositionByCellIndex(cell, false), Quaternion.identity) as GameObject;
			Bonus bonus = go.GetComponent<Bonus>();
			bonus.BonusType = sp.Type;
			// Random.Range with int bounds excludes the top, so a random pick is 0..Max-1 and
			// never Max. With 14 kinds that is 0..13.
			bonus.HideBonus = hide != BonusInfoParam.Max ? hide : (BonusInfoParam)Random.Range(0, (int)BonusInfoParam.Max);
			bonus.MapPosition = cell;
			bonus.Spawn = sp;
			sp.ControlledBonus = bonus;
			BonusObjects.Add(bonus);
			// Keep BonusObjCount equal to the list length after every add.
			BonusObjCount = BonusObjects.Count;
			// Mark the cell as holding a bonus on the map.
			MapManager.Instance.SetMiscBusy(cell, MiscType.Bonus);
			return bonus;
		}
	}
}
