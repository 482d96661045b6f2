// Stand-in for NGUI: NGUITools helpers.
using UnityEngine;

namespace melritec.unity.NGUI.Internal
{
	public static class NGUITools
	{
		// Instantiates prefab as a child of parent with a reset local transform (as NGUI does).
		public static GameObject AddChild(GameObject parent, GameObject prefab)
		{
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			if (go != null && parent != null)
			{
				Transform t = go.transform;
				t.parent = parent.transform;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = new Vector3(1f, 1f, 1f);
			}
			return go;
		}
	}
}
