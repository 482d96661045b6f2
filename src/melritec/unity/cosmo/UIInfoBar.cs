/*
 * Fills the top info bar on Start: difficulty stars, money, a capitalised mission label with its
 * number, and the round number. RefreshMoney and the TurnNum setter can be called again later to
 * update their labels.
 */
using melritec.unity.NGUI.UI;
using UnityEngine;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{

    public class UIInfoBar : MonoBehaviour
    {

        public static UIInfoBar Instance;

        public UILabel CurrentMissionText;
        public UILabel CurrentMission;

        public UILabel TurnNumberText;
        public UILabel TurnNumber;

        public UILabel Money;
        public UITexture DiffucultStart;

        public float StarOffset = 0.2f;

        /// <summary>
        /// Write-only: each set also refreshes the localized "Round" caption.
        /// </summary>
        public int TurnNum
        {
            set
            {
                TurnNumberText.text = LocalizationManager.GetText("Round");
                TurnNumber.text = value.ToString();
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            SpawnDifficultStar();
            RefreshMoney();
            string tempStr = LocalizationManager.GetText("mission");
            int num = MissionsInfo.CurMissionIndex + 1;
            CurrentMissionText.text = char.ToUpper(tempStr[0]) + tempStr.Substring(1);
            // The mission number is shown one-based and capped at 99.
            CurrentMission.text = (num < 99 ? num : 99).ToString();
            TurnNum = SceneManager.Instance.RoundId;
        }

        /// <summary>
        /// Adds one copy of the template star per difficulty level, each StarOffset further along
        /// x. The template itself stays in place, so the first copy sits one offset to its right.
        /// </summary>
        private void SpawnDifficultStar()
        {
            Vector3 tempPos = DiffucultStart.transform.localPosition;
            for (int i = 0; i < (int)MissionsInfo.CurMissionDifficulty; i++)
            {
                var star = Instantiate(DiffucultStart.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                star.transform.parent = DiffucultStart.transform.parent;
                tempPos.x += StarOffset;
                star.transform.localPosition = tempPos;
                star.transform.localScale = DiffucultStart.transform.localScale;
            }
        }

        public void RefreshMoney()
        {
            Money.text = GameSettings.Instance.Money.ToString();
        }
    }
}
