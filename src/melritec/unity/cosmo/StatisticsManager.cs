/*
 * Gathers per-faction battle statistics in static state. MissionStart either clears the counters
 * or restores them from GameSettings when the saved game belongs to the current mission scene,
 * then stamps the start time. StartTurn and EndTurn add each turn's duration to its faction. The
 * damage, healing, ammo and kill hooks add to FactionData by faction number. MissionEnd closes any
 * open turn and logs. The CodeToString methods produce '|'-separated strings that the RestoreSaved
 * methods parse back.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace melritec.unity.cosmo
{
  public static class StatisticsManager
  {
    /// <summary>
    /// One entry per faction, indexed by casting a Faction to int, so the hooks index only 0 or 1.
    /// The static constructor fills both slots before any hook runs.
    /// </summary>
    public static StatisticsManager.FactionStatistics[] FactionData = new StatisticsManager.FactionStatistics[2];
    public static int UserTurnsMade;
    /// <summary>
    /// Play time carried over from a restored session, or 0 after a reset.
    /// </summary>
    private static float _previousSessionTime;
    /// <summary>
    /// ResetData and RestoreSaved both zero this, and MissionStart then sets it to Time.time.
    /// </summary>
    private static float _timeMissionStarted;
    private static Faction _turnOwner;
    /// <summary>
    /// Time.time at the start of the current turn, or 0 once EndTurn has closed it.
    /// </summary>
    private static float _timeTurnStarted;
    private static char s_separator = '|';

    static StatisticsManager()
    {
      for (int index = 0; index < StatisticsManager.FactionData.Length; ++index)
        StatisticsManager.FactionData[index] = new StatisticsManager.FactionStatistics();
    }

    public static float TotalTime
    {
      get
      {
        // Example: 120 s restored, mission started at Time.time 30 and now at 90 gives 120 + 90 −
        // 30 = 180.
        return StatisticsManager._previousSessionTime + Time.time - StatisticsManager._timeMissionStarted;
      }
    }

    public static string CodeToString()
    {
      // Example: 12 user turns and 180.5 seconds give "12|180.5", which RestoreSaved splits back.
      return string.Format("{0}{1}{2}", StatisticsManager.UserTurnsMade, StatisticsManager.s_separator, StatisticsManager.TotalTime);
    }

    private static void ResetData()
    {
      StatisticsManager.UserTurnsMade = 0;
      foreach (StatisticsManager.FactionStatistics factionStatistics in StatisticsManager.FactionData)
        factionStatistics.ResetData();
      StatisticsManager._timeMissionStarted = 0.0f;
      StatisticsManager._previousSessionTime = 0.0f;
    }

    private static void RestoreSaved()
    {
      // Field 0 is the turn count and field 1 the earlier play time. A missing or non-numeric
      // field makes the indexing or parsing throw.
      string[] strArray = GameSettings.Instance.SavedStatistics.Split(StatisticsManager.s_separator);
      StatisticsManager.UserTurnsMade = int.Parse(strArray[0]);
      StatisticsManager._previousSessionTime = float.Parse(strArray[1]);
      StatisticsManager._timeMissionStarted = 0.0f;
      int factionIndex = -1;
      // Faction strings are matched to FactionData by position, so SavedStatisticsFactions needs
      // an entry for each faction.
      foreach (StatisticsManager.FactionStatistics factionStatistics in StatisticsManager.FactionData)
      {
        ++factionIndex;
        factionStatistics.RestoreSaved(GameSettings.Instance.SavedStatisticsFactions[factionIndex]);
      }
    }

    /// <summary>
    /// Restores only when a saved state exists and its mission name equals the current scene; any
    /// other case starts from zero. The start time is set last because both branches clear it.
    /// </summary>
    public static void MissionStart()
    {
      if (!GameSettings.Instance.IsSavedGameState || !(GameSettings.Instance.SavedMissionName == MissionsInfo.CurMission.sceneName))
        StatisticsManager.ResetData();
      else
        StatisticsManager.RestoreSaved();
      StatisticsManager._timeMissionStarted = Time.time;
    }

    public static void StartTurn(Faction faction)
    {
      StatisticsManager._turnOwner = faction;
      StatisticsManager._timeTurnStarted = Time.time;
    }

    public static void EndTurn(Faction faction)
    {
      // Adds the time since StartTurn to the ending faction; only User turns raise UserTurnsMade.
      StatisticsManager.FactionData[(int) faction].TimeElapsed += Time.time - StatisticsManager._timeTurnStarted;
      if (faction == Faction.User)
        ++StatisticsManager.UserTurnsMade;
      StatisticsManager._timeTurnStarted = 0.0f;
    }

    public static void MissionEnd()
    {
      // Closes a turn that is still running so that its time is counted before logging.
      if (StatisticsManager._timeTurnStarted > float.Epsilon)
        StatisticsManager.EndTurn(StatisticsManager._turnOwner);
      Log.message("StatisticsManager.MissionEnd Statistics: TotalTime={0}; UserTurnsMade={1}", StatisticsManager.TotalTime, StatisticsManager.UserTurnsMade);
      int factionIndex = -1;
      foreach (StatisticsManager.FactionStatistics factionStatistics in StatisticsManager.FactionData)
        Log.message("Statistics faction '{0}': {1}", (Faction) (++factionIndex), factionStatistics.ToString());
    }

    public static void DamageGiven(BaseUnit attacker, BaseUnit target, int amount)
    {
      StatisticsManager.FactionData[(int) attacker.factionId].DamageGivenUnits += amount;
      StatisticsManager.FactionData[(int) target.factionId].DamageReceivedUnits += amount;
    }

    public static void DamageGiven(BaseUnit attacker, Building target, int amount)
    {
      StatisticsManager.FactionData[(int) attacker.factionId].DamageGivenBuildings += amount;
      StatisticsManager.FactionData[(int) target.factionId].DamageReceivedBuildings += amount;
    }

    /// <summary>
    /// Only the healer's faction is credited; the target is not recorded.
    /// </summary>
    public static void HealthHealed(BaseUnit healer, BaseUnit targer, int amount)
    {
      StatisticsManager.FactionData[(int) healer.factionId].HealthHealed += amount;
    }

    public static void AmmoShot(BaseUnit shooter, int amount = 1)
    {
      StatisticsManager.FactionData[(int) shooter.factionId].AmmoShot += amount;
    }

    public static void AmmoRestored(BaseUnit restorer, BaseUnit targer, int amount)
    {
      StatisticsManager.FactionData[(int) restorer.factionId].AmmoRestored += amount;
    }

    public static void UnitKilled(Unit attacker, Unit target)
    {
      StatisticsManager.FactionData[(int) attacker.factionId].UnitsKilled++;
      StatisticsManager.FactionData[(int) target.factionId].UnitsLost++;
    }

    public static void BuildingKilled(Unit attacker, Building target)
    {
      StatisticsManager.FactionData[(int) attacker.factionId].BuildingsKilled++;
      StatisticsManager.FactionData[(int) target.factionId].BuildingsLost++;
    }

    /// <summary>
    /// Counts a loss with no attacker, whereas BuildingKilled also credits the killer's faction.
    /// </summary>
    public static void BuildingLost(Faction faction)
    {
      StatisticsManager.FactionData[(int) faction].BuildingsLost++;
    }

    public static void UnitLost(Faction faction)
    {
      StatisticsManager.FactionData[(int) faction].UnitsLost++;
    }

    public class FactionStatistics
    {
      public float TimeElapsed;
      public int DamageGivenUnits;
      public int DamageGivenBuildings;
      public int DamageReceivedUnits;
      public int DamageReceivedBuildings;
      public int HealthHealed;
      public int AmmoRestored;
      public int AmmoShot;
      public int UnitsKilled;
      public int UnitsLost;
      public int BuildingsKilled;
      public int BuildingsLost;
      private static char s_separator = '|';

      /// <summary>
      /// The totals are computed on read, so CodeToString does not store them.
      /// </summary>
      public int DamageGivenTotal
      {
        get
        {
          return this.DamageGivenUnits + this.DamageGivenBuildings;
        }
      }

      public int DamageReceivedTotal
      {
        get
        {
          return this.DamageReceivedUnits + this.DamageReceivedBuildings;
        }
      }

      public void ResetData()
      {
        this.TimeElapsed = 0.0f;
        this.DamageGivenUnits = 0;
        this.DamageGivenBuildings = 0;
        this.DamageReceivedUnits = 0;
        this.DamageReceivedBuildings = 0;
        this.HealthHealed = 0;
        this.AmmoRestored = 0;
        this.AmmoShot = 0;
        this.UnitsKilled = 0;
        this.UnitsLost = 0;
        this.BuildingsKilled = 0;
        this.BuildingsLost = 0;
      }

      public override string ToString()
      {
        return string.Format("TimeElapsed={0}; DamageGiven (Units={1}; Buildings={2}; Total={3}); DamageReceived (Units={4}; Buildings={5}; Total={6}); HealthHealed={7}; AmmoRestored={8}; AmmoShot={9}; UnitsKilled={10}; UnitsLost={11}; BuildingsKilled={12}; BuildingsLost={13}", this.TimeElapsed, this.DamageGivenUnits, this.DamageGivenBuildings, this.DamageGivenTotal, this.DamageReceivedUnits, this.DamageReceivedBuildings, this.DamageReceivedTotal, this.HealthHealed, this.AmmoRestored, this.AmmoShot, this.UnitsKilled, this.UnitsLost, this.BuildingsKilled, this.BuildingsLost);
      }

      public string CodeToString()
      {
        // Writes 12 values joined by 11 separators, rounding TimeElapsed to at most three
        // decimals. Example: 12.34567 seconds and 40 unit damage give "12.346|40|0|…". The order
        // must match RestoreSaved's indices 0 to 11.
        return string.Format("{0:0.###}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}{18}{19}{20}{21}{22}", this.TimeElapsed, StatisticsManager.FactionStatistics.s_separator, this.DamageGivenUnits, StatisticsManager.FactionStatistics.s_separator, this.DamageGivenBuildings, StatisticsManager.FactionStatistics.s_separator, this.DamageReceivedUnits, StatisticsManager.FactionStatistics.s_separator, this.DamageReceivedBuildings, StatisticsManager.FactionStatistics.s_separator, this.HealthHealed, StatisticsManager.FactionStatistics.s_separator, this.AmmoRestored, StatisticsManager.FactionStatistics.s_separator, this.AmmoShot, StatisticsManager.FactionStatistics.s_separator, this.UnitsKilled, StatisticsManager.FactionStatistics.s_separator, this.UnitsLost, StatisticsManager.FactionStatistics.s_separator, this.BuildingsKilled, StatisticsManager.FactionStatistics.s_separator, this.BuildingsLost);
      }

      public void RestoreSaved(string pData)
      {
        // Fields are read in CodeToString's order. A string with fewer than 12 fields throws
        // partway through, after the earlier fields have already been overwritten.
        string[] strArray = pData.Split(StatisticsManager.FactionStatistics.s_separator);
        this.TimeElapsed = float.Parse(strArray[0]);
        this.DamageGivenUnits = int.Parse(strArray[1]);
        this.DamageGivenBuildings = int.Parse(strArray[2]);
        this.DamageReceivedUnits = int.Parse(strArray[3]);
        this.DamageReceivedBuildings = int.Parse(strArray[4]);
        this.HealthHealed = int.Parse(strArray[5]);
        this.AmmoRestored = int.Parse(strArray[6]);
        this.AmmoShot = int.Parse(strArray[7]);
        this.UnitsKilled = int.Parse(strArray[8]);
        this.UnitsLost = int.Parse(strArray[9]);
        this.BuildingsKilled = int.Parse(strArray[10]);
        this.BuildingsLost = int.Parse(strArray[11]);
      }
    }
  }
}
