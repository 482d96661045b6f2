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
		Max = 2
	}
}
