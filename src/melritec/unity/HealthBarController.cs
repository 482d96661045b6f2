using UnityEngine;

namespace melritec.unity
{
	// Health bar over a unit or building (PrefabsLibrary.healthBarPrefab).
	// Children it expects, widgets with their pivot on the left and their width in localScale.x:
	//   child 0 - the health left; its width in the prefab is the full bar
	//   child 1 - the part a shot would take off, drawn over the end of child 0; hidden until shown
	public class HealthBarController : MonoBehaviour
	{
		private Transform m_Health;
		private Transform m_Damage;
		private float m_Left;
		private float m_Width;
		private int m_MaxHealth;

		private void Awake()
		{
			// Reads the prefab's full bar width before SetHealth changes it.
			m_Health = transform.GetChild(0);
			m_Damage = transform.GetChild(1);
			m_Left = m_Health.localPosition.x;
			m_Width = m_Health.localScale.x;
			m_Damage.gameObject.SetActive(false);
		}

		// Show cur of max health
		public void SetHealth(int cur, int max)
		{
			// Until SetHealth is called the max is 0, and every part is drawn with zero width.
			m_MaxHealth = max;
			Span(m_Health, 0, cur);
		}

		// Mark the part of curHealth a shot of dmg would take off
		public void ShowPossibleDemage(int dmg, int curHealth)
		{
			// The mark never runs past the health left. For dmg 30 and cur 20 it covers 0..20; for
			// dmg 5 and cur 20 it covers 15..20.
			Span(m_Damage, curHealth - Mathf.Min(dmg, curHealth), curHealth);
			m_Damage.gameObject.SetActive(true);
		}

		public void HidePossibleDmg()
		{
			m_Damage.gameObject.SetActive(false);
		}

		// Stretch a part of the bar over health points from..to
		private void Span(Transform part, int from, int to)
		{
			// A max of 0 gives a zero-width bar instead of dividing by zero. For example, width 2
			// and max 100 give 0.02 per point, so 40 health is 0.8 wide.
			float perPoint = m_MaxHealth > 0 ? m_Width / m_MaxHealth : 0f;
			Vector3 pos = part.localPosition;
			pos.x = m_Left + Mathf.Clamp(from, 0, m_MaxHealth) * perPoint;
			part.localPosition = pos;
			Vector3 scale = part.localScale;
			scale.x = (Mathf.Clamp(to, 0, m_MaxHealth) - Mathf.Clamp(from, 0, m_MaxHealth)) * perPoint;
			part.localScale = scale;
		}
	}
}
