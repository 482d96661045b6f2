/*
 * Holds one achievement's settings; SetBonusValue adds its bonus to the running total saved in
 * PlayerPrefs and marks it open.
 */
using UnityEngine;

namespace melritec.unity.cosmo.achivements
{
		public class AchivementType:MonoBehaviour
		{
				public int reachValue;
				public float achiveValue;
				public bool openAchiv;

				public string achivementName;
				public Texture2D texture;
				void Start ()
				{
				}
				public void SetBonusValue (float val)
				{
						float pref = PlayerPrefs.GetFloat ("achivementBonus");
						pref += val;
						PlayerPrefs.SetFloat ("achivementBonus", pref);
						openAchiv = true;
				}
		}

}
