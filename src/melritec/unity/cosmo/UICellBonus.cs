/*
 * Gives each bonus cell its own copy of its texture's material, so changes to one cell's material
 * leave other cells unaffected.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
    using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;

    public class UICellBonus : MonoBehaviour
    {
        public BonusInfoParam BonusType;        
        public UILabel Cost;
        public UITexture MoneyIcon;

        private void Awake()
        {
            GetComponent<UITexture>().material = new Material(GetComponent<UITexture>().material);
        }
    }
}
