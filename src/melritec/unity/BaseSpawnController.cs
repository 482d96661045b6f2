/*
 * Serializable settings for one spawn control: round delays, a cooldown value, the bonus type, its
 * UI bonus and a click callback. The constructor sets a 3-round delay, zero counters, type Max and
 * no links.
 */
using UnityEngine;

namespace melritec.unity
{
    [System.Serializable]
    public class BaseSpawnController
    {
        public int SpawRoundDelay;                      // 回合單位（如果有剩）
        public int CurrentCounterDelay;                 // 回合單位（計算用）
        protected int CurrentDelay_;                    // 取得現在單位冷卻時間
        /// <summary>
        /// Virtual, so subclasses can change how the cooldown is read or stored.
        /// </summary>
        public virtual int CurrentDelay { get { return CurrentDelay_; } set { CurrentDelay_ = value; } }
        public BonusInfoType Type;                      // 單位種類
        [HideInInspector]
        public BaseBonus ControlledBonus;               // UI 控制
        public melritec.unity.NGUI.Use.UIButtonClick.MouseUpClickHeadler callBackRef;          // 滑鼠事件callBack

        public BaseSpawnController()
        {
            SpawRoundDelay = 3;
            CurrentCounterDelay = 0;
            CurrentDelay_ = 0;
            callBackRef = null;

            Type = BonusInfoType.Max;
            ControlledBonus = null;
        }
    }
}
