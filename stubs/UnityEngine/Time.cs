// Stand-in for the Unity engine: Time (game time advances one fixed step per frame, so runs repeat).
namespace UnityEngine
{
	public static class Time
	{
		public const float fixedStep = 1f / 30f;
		internal static double now, real;

		public static float deltaTime { get; private set; } = fixedStep;
		public static float timeScale { get; set; } = 1f;
		public static float time { get { return (float)now; } }

		internal static void Advance()
		{
			deltaTime = fixedStep * timeScale;
			now += deltaTime;
			real += fixedStep;
		}

		internal static void Reset()
		{
			now = real = 0;
			timeScale = 1f;
			deltaTime = fixedStep;
		}
	}
}
