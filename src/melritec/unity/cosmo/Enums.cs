/*
 * Gameplay enumerations: bonus effects, mission difficulty, objectives, objective progress,
 * mission stars and result, spawn timing, tile passability, unit classes and unit stats. Several
 * of them end with Max, which counts the entries before it.
 */
namespace melritec.unity.cosmo
{
    public enum BonusInfoParam
    {
        Heal = 0, 		
		Reload, 		
		Nitro,			
		Sniper,
		DoubleDamage,
		Explosion,
		Damage,
		Armageddon,
		Haste,
		Recharge,
		Repair,
		Suicide,
		Disarm,
		Power,

        /// <summary>
        /// Max is 14, the number of bonus effects.
        /// </summary>
        Max,		
    }

    public enum MissionDifficulty
    {
        Easy = 0, 		
		Normal, 		
		Hard,		
    }

    public enum MissionObjectiveStatus
    {
        InProgress = 0, 		
		Succeeded, 		
		Failed		
    }

    public enum MissionObjectiveTypes
    {
        KillAll = 0,        
        Survive,                
        SaveAllUnits,
        SaveAtLeastOneUnit,
        KillUnit,
        ReachPoint,
        DontLetReachPoint,

        DestroyBuilding,
        SaveAllBuildings,
        SaveAtLeastOneBuilding,

        Caravan,
        CaptureFlag,
        CaptureCube
    }

    public enum MissionState
    {
        Locked = -1, // never stored: a mission state that nothing has
        NotCompleted = 0, 		
        /// <summary>
        /// OneStar to ThreeStar are 1 to 3, so each value equals its star count.
        /// </summary>
        OneStar,
        TwoStar,
		ThreeStar
    }

    public enum MissionStatus
    {
        MissionSucceded = 0,
        MissionInProgress,
        MissionFailed,
    }

    /// <summary>
    /// Спавн. Условия под которыми юнит появляется
    /// На поле с задержкой по числу раундов.
    /// BalanceXRounds - X раундов ждать
    /// </summary>
    public enum SpawnCondition
    {		
		/// <summary>
		/// BalanceOneRound to BalanceThreeRounds are -4 to -6, so X = -value - 3. OneRound to
		/// ThreeRounds are 2 to 4, so X = value - 1; for example TwoRounds is 3.
		/// </summary>
		BalanceThreeRounds = -6,
		BalanceTwoRounds = -5,
		BalanceOneRound = -4,
		BalanceEachRound = -3,
		Damaged = -2,
        Never =		-1,		
        Once =		0,		
		EachRound = 1,		
        OneRound=	2,
        TwoRounds=	3,
        ThreeRounds=4
    }

    public enum TileType
    {
        Passable = 0,
        Flyable,
        Unpassable
    }

    public enum UnitClassType
    {
        Airplane = 0, 		
		MeleeTank, 		
        RangeTank,
		Fighter,
		Arta,
		Support,
        LaserTuret,
        GunTuret,
        Transport,

        /// <summary>
        /// Max is 9, the number of unit classes.
        /// </summary>
        Max,
    }

    public enum UnitInfoParams
    {
        Health = 0, 		
		Damage, 		
		AttackRange,			
		MoveRange,
        Ammo,
        RestoreHP,

        /// <summary>
        /// Max is 6, the number of unit stats.
        /// </summary>
        Max,		
    }
}
