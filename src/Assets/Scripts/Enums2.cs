namespace melritec.unity
{
	public enum ButtonState
	{
		normal = 0,
		pushed = 1,
		disabled = 2
	}
	
	public enum Faction
	{
		User = 0,
		AI = 1,
		Self = User, HUMAN = User, Human = User, Player = User, Computer_1 = AI, // names used by callers
		Max = 2
	}
}
