namespace melritec.unity.cosmo.chooseUnitsScene
{
	// A unit in the Choose Units squad bar (ChooseUnits.units).
	public class UnitsViewerUnit
	{
		/// <summary>
		/// Holds only the reference; this class adds no behaviour of its own.
		/// </summary>
		public Unit unit;
	}
}
