/*
 * Holds the fixed table of twenty missions and the static selection state the rest of the game
 * reads: the current mission, its chosen difficulty and the furthest mission won. The static
 * constructor builds the table once, when the class is first used, and each display name calls
 * LocalizationManager at that moment. Setting the current index is gated by the player's star
 * total. Raising the last-won index moves the selection to the next mission through that same
 * gate. RestoreMission ties these together: it looks up a scene name, sets the index and
 * difficulty, then loads the scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{
    /// <summary>
    /// Objective data edited in the inspector; units, buildings and effectMarkers are
    /// NonSerialized, so Unity's serializer skips them and they start unset until runtime code
    /// fills them.
    /// </summary>
    [System.Serializable]
    public class MissionObjective
    {
        public MissionObjectiveTypes missionObjectiveType;
        public RespawnPoint[] unitsRespawn;
        public GameObject[] buildingsObjects;
        public GameObject[] points;
        [System.NonSerialized]
        public List<Unit> units;
        [System.NonSerialized]
        public List<BaseBuilding> buildings;
        public MissionObjectiveStatus status;
        [System.NonSerialized]
        public List<GameObject> effectMarkers;
    }

public static class MissionsInfo
{
    public static melritec.unity.cosmo.MissionInfo[] missionsInfo;

    /// <summary>
    /// Starts at 0, so CurMission is the first table entry until a valid index is assigned.
    /// </summary>
    private static int curMissionIndex = 0;

    /// <summary>
    /// -1 means nothing won yet, so a first win at index 0 already passes the increase check in the
    /// setter.
    /// </summary>
    private static int lastWinMissionIndex = -1;

    private static melritec.unity.cosmo.MissionDifficulty curMissionDifficulty = melritec.unity.cosmo.MissionDifficulty.Easy;

    static MissionsInfo()
    {
        // Array order defines the mission index used everywhere; the first argument is the scene
        // name that FindMissionInfoIndex matches against.
        missionsInfo = new melritec.unity.cosmo.MissionInfo[]
        {
            new melritec.unity.cosmo.MissionInfo("mission1", LocalizationManager.GetText("mission") + " 1", "", 1,
                new int[] {1,0,0,0,0,0}, 0),

			new melritec.unity.cosmo.MissionInfo("mission2", LocalizationManager.GetText("mission") + " 2", "", 2,
                new int[] {1,1,0,0,0,0}, 1),

            new melritec.unity.cosmo.MissionInfo("mission3", LocalizationManager.GetText("mission") + " 3", "", 3,
                new int[] {1,1,0,1,0,0}, 2),

            new melritec.unity.cosmo.MissionInfo("mission4", LocalizationManager.GetText("mission") + " 4", "", 3,
                new int[] {0,1,1,1,0,0}, 3),

            new melritec.unity.cosmo.MissionInfo("mission5", LocalizationManager.GetText("mission") + " 5", "", 4,
                new int[] {1,1,1,1,0,0}, 4),

            new melritec.unity.cosmo.MissionInfo("mission6", LocalizationManager.GetText("mission") + " 6", "", 5,
                new int[] {1,1,1,1,1,1}, 5),

            new melritec.unity.cosmo.MissionInfo("mission7", LocalizationManager.GetText("mission") + " 7", "", 5,
                new int[] {1,2,1,1,1,1}, 7),

            new melritec.unity.cosmo.MissionInfo("mission8", LocalizationManager.GetText("mission") + " 8", "", 5,
                new int[] {2,1,2,1,1,1}, 10),

            new melritec.unity.cosmo.MissionInfo("mission9", LocalizationManager.GetText("mission") + " 9", "", 5,
                new int[] {1,2,1,2,1,1}, 12),

			new melritec.unity.cosmo.MissionInfo("mission10", LocalizationManager.GetText("mission") + " 10", "", 5,
                new int[] {2,2,2,2,2,1}, 15),

            new melritec.unity.cosmo.MissionInfo("mission11", LocalizationManager.GetText("mission") + " 11", "", 5,
                new int[] {2,2,2,2,2,1}, 17),

            new melritec.unity.cosmo.MissionInfo("mission12", LocalizationManager.GetText("mission") + " 12", "", 5,
                new int[] {1,2,2,2,2,1}, 19),

            new melritec.unity.cosmo.MissionInfo("mission13", LocalizationManager.GetText("mission") + " 13", "", 5,
                new int[] {2,2,2,2,1,1}, 22),

            new melritec.unity.cosmo.MissionInfo("mission14", LocalizationManager.GetText("mission") + " 14", "", 4,
                new int[] {0,2,2,2,1,1}, 24),

            new melritec.unity.cosmo.MissionInfo("mission15", LocalizationManager.GetText("mission") + " 15", "", 5,
                new int[] {2,2,2,2,2,1}, 27),

            new melritec.unity.cosmo.MissionInfo("mission16", LocalizationManager.GetText("mission") + " 16", "", 5,
                new int[] {2,2,1,2,0,1}, 29),

            new melritec.unity.cosmo.MissionInfo("mission17", LocalizationManager.GetText("mission") + " 17", "", 5,
                new int[] {2,2,2,2,1,1}, 32),

            new melritec.unity.cosmo.MissionInfo("mission18", LocalizationManager.GetText("mission") + " 18", "", 5,
                new int[] {2,2,2,2,1,1}, 35),

            new melritec.unity.cosmo.MissionInfo("mission19", LocalizationManager.GetText("mission") + " 19", "", 5,
                new int[] {2,2,2,2,2,1}, 38),

            new melritec.unity.cosmo.MissionInfo("mission20", LocalizationManager.GetText("mission") + " 20", "", 5,
                new int[] {2,2,1,2,1,1}, 42)

        };
    }

    public static melritec.unity.cosmo.MissionInfo CurMission
    {
        get
        {
            // Needs no bounds check here, because the field starts at 0 and the setter only stores
            // indexes inside the table.
            return missionsInfo[curMissionIndex];
        }
    }

    public static int CurMissionIndex
    {
        get
        {
            return curMissionIndex;
        }
        set
        {
            // Invalid requests are dropped silently and the old index is kept; for example -1 from
            // a failed lookup, or 20 with a 20-entry table, or a mission whose requireStars
            // exceeds GameSettings.Instance.Stars.
            if (value >= 0 && value < missionsInfo.Length &&
                missionsInfo[value].requireStars <= GameSettings.Instance.Stars)
            {
                curMissionIndex = value;
            }
        }
    }

    public static melritec.unity.cosmo.MissionDifficulty CurMissionDifficulty
    {
        get
        {
            return curMissionDifficulty;
        }
        set
        {
            curMissionDifficulty = value;
        }
    }

    public static int LastWinMissionIndex
    {
        get
        {
            return lastWinMissionIndex;
        }
        set
        {
            // Only moves forward: winning index 3 while the stored value is 5 changes nothing.
            // Winning 5 while it is 4 stores 5 and requests index 6, which the CurMissionIndex
            // setter may still reject. Winning the last mission, 19, requests 20, which is out of
            // range, so the selection stays put.
            if (lastWinMissionIndex < value)
            {
                lastWinMissionIndex = value;
                CurMissionIndex = lastWinMissionIndex + 1;
            }

            // Logs on every assignment, including ignored ones, showing the stored value beside
            // the requested one.
            Log.message("MissionsInfo.LastWinMissionIndex={0} value={1}", LastWinMissionIndex, value);
        }
    }

    public static melritec.unity.cosmo.MissionState GetCurMissionWinState()
    {
        switch(CurMissionDifficulty)
        {
        // Any difficulty other than these three falls to the default branch and yields
        // NotCompleted.
        case melritec.unity.cosmo.MissionDifficulty.Easy   : return melritec.unity.cosmo.MissionState.OneStar;
        case melritec.unity.cosmo.MissionDifficulty.Normal : return melritec.unity.cosmo.MissionState.TwoStar;
        case melritec.unity.cosmo.MissionDifficulty.Hard   : return melritec.unity.cosmo.MissionState.ThreeStar;
        default                                           : return melritec.unity.cosmo.MissionState.NotCompleted;
        }
    }

    /// <summary>
    /// Linear scan that returns the first exact, case-sensitive match, or -1 when no scene name
    /// matches.
    /// </summary>
    public static int FindMissionInfoIndex(string missionSceneName)
    {
        for(int i = 0;
            i < missionsInfo.Length;
            ++ i)
        {
            if (missionsInfo[i].sceneName == missionSceneName)
            {
                return i;
            }
        }

        return -1;
    }

    public static void RestoreMission(string missionSceneName, melritec.unity.cosmo.MissionDifficulty difficulty)
    {
        CurMissionIndex = FindMissionInfoIndex(missionSceneName);
        // Compares scene names because the setter may have rejected the index (not found or
        // locked) and left an earlier mission current. Loading still goes ahead after the error is
        // logged.
        if (CurMission.sceneName != missionSceneName)
        {
            Log.error("MissionsInfo.RestoreMission CurMissionIndex not set for '{0}'", missionSceneName);
        }

        CurMissionDifficulty = difficulty;

        // Uses the LevelLoader when one exists and only stops the music on that path; otherwise it
        // falls back to loading the scene directly.
        if (LevelLoader.Instance != null)
        {
            LevelLoader.Instance.LoadLevel(missionSceneName);

            if (Music.Instance != null)
            {
                Music.Instance.Stop();
            }
        }
        else
        {
            Application.LoadLevel(missionSceneName);
        }
    }

}
}
