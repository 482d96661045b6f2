using UnityEngine;
using System;

namespace melritec.unity
{
	// Faction data and turn events
	[Serializable]
	public class BaseFactionManager
	{
		public delegate void EndTurnHandler();

		// Raised at the end of the faction turn
		public event EndTurnHandler OnEndTurn;

		public Faction FactionId;
		public string Name;
		public Material factionMaterial;
		public GameObject UnitSpawnAnim;
		private Material sharedMaterial;
		public int AnimationSpeed = 2;

		public bool IsAnybodyGotAmmo {
			// Always true, whatever the units hold.
			get { return true; }
		}

		// Setup selection outline blinking
		protected void SetupColorBlink(Transform child) {
			// Children whose shader name contains "Selection" must carry a Blinking component, or
			// SetColor throws.
			if (child.renderer != null && child.renderer.material.shader.name.Contains("Selection")) {
				Blinking blink = child.transform.GetComponent<Blinking>();
				blink.SetColor(Color.yellow, "_OutlineColor");
				blink.SetWidth(0.0022f);
			}
		}

		// Notify listeners about end of turn
		public void RiseOnEndTurn() {
			// With no subscribers the event is null, so it is checked before raising.
			if (OnEndTurn != null) {
				OnEndTurn();
			}
		}
	}
}
