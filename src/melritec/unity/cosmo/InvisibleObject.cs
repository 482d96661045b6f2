/*
 * Empty MonoBehaviour: it adds no fields or behaviour to its GameObject.
 */
using UnityEngine;
namespace melritec.unity.cosmo
{
	public class InvisibleObject : MonoBehaviour
	{

	}
}
