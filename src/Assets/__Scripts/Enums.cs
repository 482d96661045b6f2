namespace melritec.unity
{
	public enum ObjectType
	{
		Unknown = 0,
		Unit,
		Building,		
	};
	
	public enum ObstacleType : byte
	{
		None = 0,
		UnitGround,
		UnitFly,
		Hole = 101,
		Hill
	};
	
	public enum UnitMoveType : byte
	{
		None = 0,
		Ground,
		Fly,
		GroundButIgnoreUnits = 101,
		FlyButIgnoreUnits 
	};
	
	public enum UnitShootType : byte
	{
		None = 0,
		Ground,
		Fly,
		Artillery
	};
}
