using System.Collections.Generic;
using UnityEngine;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo
{
	// One squad icon of the battle UI (on UIController.UnitPrefab); UIController fills and updates it.
	// The prefab root holds UnitView, UIButtonClick and a collider, and as children:
	// - BG: the unit picture (UITexture); its parent's collider takes the taps,
	// - BlueHealtBar: the health bar that slides down as the unit loses health, with healtBarText (percent),
	// - BulletCountText: "xN" when the unit has more than 5 shots,
	// - a child whose name contains "_": where the first bullet icon is placed.
	public class UnitView : MonoBehaviour
	{
		/// <summary>
		/// Assigned on the prefab. The hidden fields below are filled at runtime.
		/// </summary>
		public GameObject BG;
		public GameObject BlueHealtBar;
		public UILabel healtBarText;
		public UILabel BulletCountText;

		// Set by UIController.AddUnit.
		[HideInInspector]
		public GameObject GUIUnitObj;
		[HideInInspector]
		public Unit UnitObj;
		/// <summary>
		/// Set when the unit's icon is in its dead state.
		/// </summary>
		[HideInInspector]
		public bool isDeath;
		[HideInInspector]
		public Vector3 healthBarInitPos;

		// Bullet icons shown, one per shot left.
		[HideInInspector]
		public List<GameObject> Bullets = new List<GameObject>();

		// Length of the health bar shown (full = 0.5817597, the bar's length in UIController.UpdateHealth).
		[HideInInspector]
		public float health = 0.5817597f;
	}
}
