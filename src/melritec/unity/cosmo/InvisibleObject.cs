using UnityEngine;
using melritec.unity.cosmo.Abil;
namespace melritec.unity.cosmo
{
	public class InvisibleObject : MonoBehaviour
	{

	}
}
