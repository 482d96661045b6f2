/*
 * Exposes an editable list of device strings; Start does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
public class CheckID : MonoBehaviour
{
	public List<string> allowedAndroidDevice = new List<string>();

	void Start()
	{
	}
}
}
