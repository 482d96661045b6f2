using UnityEngine;

namespace melritec.unity.cosmo.chooseUnitsScene
{
	// On the squad bar icon (ChooseUnits.unitIconP): which bar slot it fills and which unit it shows.
	public class ChooseUnitCell : MonoBehaviour
	{
		/// <summary>
		/// Slot index into ChooseUnits' unitsInBar, emptyUnits and selectedUnits lists.
		/// </summary>
		public int barIndex;
		public Unit unit;
	}
}
