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

        Max = 2
    }
}
