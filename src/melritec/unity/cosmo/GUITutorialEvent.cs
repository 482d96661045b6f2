/*
 * Serializable record with no methods that groups a UIButtonClick reference, two text id strings,
 * a delay, a mission number, a UITexture and several flags; what each field means comes from the
 * code that reads it.
 */
using System;
using melritec.unity.NGUI.Use;
using UnityEngine;

namespace melritec.unity.cosmo
{
    [Serializable]
    public class GUITutorialEvent
    {
        public UIButtonClick GUIElement;

        public String TitleTextId;
        
        public String TextId;

        public float DelayShowingText;

        public bool blockOtherElement;

        public bool ColorBlink;

        public bool Scaling;

        public int startAtMission;

        public UITexture CapitanCell;

        public bool UnselectUnit;
        
        public bool ContinueAfterEndTurn;

        public bool WasVisit;

        public bool SaveVisit;

        public bool SaveAllPrevVisit;
        
        public bool ClearExcludeDisableList;
    }
}
