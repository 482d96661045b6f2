/*
 * Shared enumerations for this namespace: input-handling states, unit task kinds, hex marker
 * kinds, hex orientation, map object kinds, button states, factions, and the byte-sized obstacle,
 * movement and shoot types.
 */
namespace melritec.unity
{
	/// <summary>
	/// Статус возможного хапдлинга
	/// </summary>
	public enum CurrentInputState
	{
		WaitForInput,		
		FirstClick,
		CameraPush,		
		CameraMoving,
		ResetClick,
		UnitsViewerToggle,
		UnitsViewerUnitClick,
		SelectEnemyUnit
	};

	/// <summary>
	/// Типы задач выполняемых юнитом
	/// </summary>
	public enum TaskType
	{
		None,
		Move,
		Shoot
	};

	/// <summary>
	/// Типы гексов
	/// </summary>
	public enum HexType
	{
		Move = 0,
		Shoot,
		Select,
		MoveShoot,

		/// <summary>
		/// Max comes after the four hex kinds, so its value is 4 and it can serve as their count.
		/// </summary>
		Max
	};
	/// <summary>
	/// Орентация гексов
	/// </summary>	
	public enum HexagonOrientation
	{		
		Flat,
		Pointy
	};

	public enum MiscType
	{
		None = 0,
		Bonus,
		Teleport,
		Flag,
		RespawnPoint
	}

    public enum BonusInfoType
    {
        Question = 0,
        Atention = 1,

        /// <summary>
        /// Max is set to 2, the number of info types above it.
        /// </summary>
        Max = 2
    }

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
		/// <summary>
		/// Hole and Hill jump to 101 and 102, so unit obstacles (1, 2) and terrain obstacles form
		/// two separate value ranges.
		/// </summary>
		Hole = 101,
		Hill
	};
	
	public enum UnitMoveType : byte
	{
		None = 0,
		Ground,
		Fly,
		/// <summary>
		/// This jumps to 101, so FlyButIgnoreUnits is 102 and the plain kinds keep 1 and 2.
		/// </summary>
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
