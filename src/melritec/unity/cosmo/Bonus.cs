namespace melritec.unity.cosmo
{
	// A bonus lying on a map cell; what it gives stays hidden until a unit takes it
	public class Bonus : BaseBonus
	{
		// Effect the unit gets on pickup
		public BonusInfoParam HideBonus { get; set; }
	}
}
