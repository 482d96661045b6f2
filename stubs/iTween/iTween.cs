// Stand-in for iTween: the iTween component (MoveTo, ScaleTo, ValueTo) run in game time.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace melritec.unity.iTweens
{
	public class iTween : MonoBehaviour
	{
		// easeOutExpo is iTween's default ease
		public enum EaseType
		{
			linear,
			easeInOutQuad,
			easeOutExpo,
		}

		string type;
		Hashtable args;
		float time;
		float delay;
		EaseType easeType;
		bool isLocal;
		float elapsed;
		bool running;
		Vector3 fromV, toV;
		float fromF, toF;

		public static Hashtable Hash(params object[] args)
		{
			Hashtable h = new Hashtable(args.Length / 2);
			for (int i = 0; i + 1 < args.Length; i += 2)
				h[args[i]] = args[i + 1];
			return h;
		}

		public static void MoveTo(GameObject target, Vector3 position, float time)
		{
			MoveTo(target, Hash("position", position, "time", time));
		}

		// keys: position (Vector3), time, delay, easetype, islocal, oncomplete
		public static void MoveTo(GameObject target, Hashtable args)
		{
			Launch(target, "move", args);
		}

		// keys: scale (Vector3), time, delay, easetype, oncomplete
		public static void ScaleTo(GameObject target, Hashtable args)
		{
			Launch(target, "scale", args);
		}

		// keys: from, to (numbers), time, delay, easetype, onupdate (gets the value each frame), oncomplete
		public static void ValueTo(GameObject target, Hashtable args)
		{
			Launch(target, "value", args);
		}

		static void Launch(GameObject target, string type, Hashtable args)
		{
			// iTween takes keys in any case
			Hashtable a = new Hashtable();
			foreach (DictionaryEntry e in args)
				a[e.Key.ToString().ToLower()] = e.Value;
			iTween tween = target.AddComponent<iTween>();
			tween.type = type;
			tween.args = a;
			tween.time = a.Contains("time") ? Convert.ToSingle(a["time"]) : 1f;
			tween.delay = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
			tween.easeType = a.Contains("easetype") ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
			tween.isLocal = a.Contains("islocal") && (bool)a["islocal"];
		}

		void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay)
				return;
			if (!running)
				Begin();
			float t = time > 0f ? Math.Min((elapsed - delay) / time, 1f) : 1f;
			Apply(t < 1f ? Ease(t) : 1f);
			if (t < 1f)
				return;
			Destroy(this);
			if (args.Contains("oncomplete"))
				Send(gameObject, (string)args["oncomplete"], null);
		}

		// Takes the start values when the delay is over; a new move or scale stops the older one on the object (iTween's conflict check).
		void Begin()
		{
			running = true;
			if (type != "value")
				foreach (iTween other in GetComponents<iTween>())
					if (other != this && other.running && other.type == type)
						Destroy(other);
			if (type == "move")
			{
				fromV = isLocal ? transform.localPosition : transform.position;
				toV = (Vector3)args["position"];
			}
			else if (type == "scale")
			{
				fromV = transform.localScale;
				toV = (Vector3)args["scale"];
			}
			else
			{
				fromF = Convert.ToSingle(args["from"]);
				toF = Convert.ToSingle(args["to"]);
			}
		}

		void Apply(float e)
		{
			if (type == "value")
			{
				if (args.Contains("onupdate"))
					Send(gameObject, (string)args["onupdate"], fromF + (toF - fromF) * e);
				return;
			}
			Vector3 v = fromV + (toV - fromV) * e;
			if (type == "scale")
				transform.localScale = v;
			else if (isLocal)
				transform.localPosition = v;
			else
				transform.position = v;
		}

		float Ease(float t)
		{
			switch (easeType)
			{
				case EaseType.linear:
					return t;
				case EaseType.easeInOutQuad:
					if (t < 0.5f)
						return 2f * t * t;
					t = 2f * t - 1f;
					return -0.5f * (t * (t - 2f) - 1f);
				default:
					return 1f - (float)Math.Pow(2, -10 * t);
			}
		}

		// SendMessage (no receiver needed) with the value converted to the receiver's parameter type (int or float).
		static void Send(GameObject target, string method, object value)
		{
			if (value != null)
				foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
				{
					MethodInfo m = FindMethod(b.GetType(), method);
					if (m != null && m.GetParameters().Length == 1)
					{
						value = Convert.ChangeType(value, m.GetParameters()[0].ParameterType);
						break;
					}
				}
			target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}

		// the most derived method of that name with at most one parameter, any access level
		static MethodInfo FindMethod(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
						return m;
			return null;
		}
	}
}
