// Stand-in for the Unity engine: ParticleSystem, which keeps the settings the code reads (no particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// Unity reads these from the asset; the start sets them.
		public float duration = 5;
		public float startLifetime = 5;
		public float startSpeed = 5;
		public float startSize = 1;
		public float startDelay;
		public bool enableEmission = true;
	}
}
