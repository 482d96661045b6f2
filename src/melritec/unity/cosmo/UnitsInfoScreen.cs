using System.Collections.Generic;
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
	// The battle window about one unit (InputManager.info, opened by tapping the selected unit's icon):
	// its name, description and parameters, and the bonuses it can buy for money.
	// The prefab holds:
	// - unitName (UISprite, sprite "<unit type>_<language>"), description (UILabel), money (UILabel),
	// - paramNames / paramValues: UILabel lines, at least 5 (lines not needed for this unit are hidden),
	// - BonusCells: one UICellBonus per bonus on sale, each with a UIButtonClick, a UITexture and a collider,
	// - CloseButton (UIButtonClick with a UITexture).
	public class UnitsInfoScreen : MonoBehaviour
	{
		public delegate void CloseHandler();
		public event CloseHandler OnCloseEvent;

		public static UnitsInfoScreen Instance { get; set; }

		public UISprite unitName;
		public UILabel description;
		public UILabel money;
		public UILabel[] paramNames;
		public UILabel[] paramValues;
		public UICellBonus[] BonusCells;
		public UIButtonClick CloseButton;

		private Unit unit;
		private int bonusCost;

		private void Awake()
		{
			// The newest window wins. OnDestroy clears Instance only if it still points here, so
			// closing an older window keeps a newer one.
			Instance = this;
		}

		private void Start()
		{
			UITexture tex = CloseButton.GetComponent<UITexture>();
			// The material is copied so the texture change does not reach other widgets sharing
			// it.
			tex.material = new Material(tex.material);
			tex.mainTexture = LocalizationManager.GetTexture("Button - Close_I");
			CloseButton.AddCallback(OnCloseClick);
		}

		// Shows the unit's parameters: the same lines as the Choose Units screen (Vehicles3D.ShowUnitInfo),
		// with the current values and the bonuses picked up this round.
		public void SetUnit(Unit pUnit)
		{
			unit = pUnit;
			LocalizationManager.GetSprite(unitName, unit.unitType.ToString() + "_");
			description.text = LocalizationManager.GetText(unit.unitType.ToString());
			money.text = GameSettings.Instance.Money.ToString();

			List<UnitInfoParams> lines = new List<UnitInfoParams>();
			lines.Add(UnitInfoParams.Health);
			if (unit.unitType == UnitClassType.Support)
			{
				lines.Add(UnitInfoParams.MoveRange);
				lines.Add(UnitInfoParams.RestoreHP);
			}
			else
			{
				lines.Add(UnitInfoParams.Damage);
				lines.Add(UnitInfoParams.AttackRange);
				lines.Add(UnitInfoParams.MoveRange);
				lines.Add(UnitInfoParams.Ammo);
			}

			int[] picked = unit.GetPickedBonus();
			for (int i = 0; i < paramNames.Length; i++)
			{
				// paramValues needs as many lines as paramNames. Non-support units use 5 lines.
				bool shown = i < lines.Count;
				paramNames[i].gameObject.SetActive(shown);
				paramValues[i].gameObject.SetActive(shown);
				if (!shown)
					continue;
				UnitInfoParams param = lines[i];
				paramNames[i].text = PrefabsLibrary.Instance.GetLocalizationParamName(param);
				paramValues[i].text = ParamValue(param);
				// picked is indexed by the enum value, so it must cover every UnitInfoParams
				// shown.
				if (picked[(int)param] != 0)
					paramValues[i].text += " +" + picked[(int)param];
			}
		}

		// Shows the price of every bonus on sale (it grows with each bonus bought in the mission);
		// a bonus the player cannot pay for is greyed out and cannot be tapped.
		public void GetAvaliableBonuses(Unit pUnit)
		{
			unit = pUnit;
			// For example, a base of 100 with 2 bought gives 200. While nothing is bought, the
			// price is 0.
			bonusCost = Mission.Instance.basicBonusCost * Mission.Instance.BoughtBonusCount;
			bool canPay = GameSettings.Instance.Money >= bonusCost;
			foreach (UICellBonus cell in BonusCells)
			{
				cell.Cost.text = bonusCost.ToString();
				cell.GetComponent<UITexture>().color = canPay ? Color.white : Color.gray;
				UIButtonClick button = cell.GetComponent<UIButtonClick>();
				button.enabled = canPay;
				// The per-iteration copy lets each callback keep its own cell.
				UICellBonus bought = cell;
				button.AddCallback(() => OnBonusClick(bought));
			}
		}

		private string ParamValue(UnitInfoParams param)
		{
			switch (param)
			{
				case UnitInfoParams.Health:
					return unit.CurHealth + "/" + unit.health;
				case UnitInfoParams.Damage:
					return unit.damage.ToString();
				case UnitInfoParams.AttackRange:
					return unit.shootRadius.ToString();
				case UnitInfoParams.MoveRange:
					return unit.moveRadius.ToString();
				case UnitInfoParams.Ammo:
					return unit.endlessAmmo ? "-" : unit.CurAmmo + "/" + unit.ammo;
				default:
					// Only RestoreHP gets here, and it is listed only for Support, so unit must be
					// a HealUnit.
					return ((HealUnit)unit).addHP.ToString();
			}
		}

		// Buys the bonus for the unit and closes the window.
		private void OnBonusClick(UICellBonus cell)
		{
			unit.BuyBonus(cell.BonusType, bonusCost);
			UIInfoBar.Instance.RefreshMoney();
			OnCloseClick();
		}

		public void OnCloseClick()
		{
			if (OnCloseEvent != null)
				OnCloseEvent();
			// Cleared so the handlers run only once.
			OnCloseEvent = null;

			// Destroy takes effect at the end of the frame, so the lines below still run.
			Destroy(gameObject);
			if (InputManager.Instance != null)
				InputManager.Instance.EnableMovingInput = true;
		}

		private void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
