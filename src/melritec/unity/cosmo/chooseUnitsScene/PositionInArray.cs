/*
 * Component holding an integer position for its GameObject in a public field.
 */
using UnityEngine;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo.chooseUnitsScene {
public class PositionInArray : MonoBehaviour {
    
    public int arrayPosition;
}
}
