namespace melritec.unity.cosmo
{
	// A bonus a unit can buy (Unit.AvaliableBonuses)
	[System.Serializable]
	public class BonusParam
	{
		// Every bought bonus multiplies the price of the next one (Mission.BoughtBonusCount, from 1) by this
		public static int Multiply = 2;
	}
}
