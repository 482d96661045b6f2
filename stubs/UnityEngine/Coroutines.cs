// Stand-in for the Unity engine: coroutine yield instructions and the Coroutine handle.
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Yield instructions and Coroutine handle as plain data holders without behaviour.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal int epoch, frame;
		internal double until;
		internal object wait;
		internal bool done;
	}
}
