/*
 * Shared vectors: a point 100 units up and two horizontal directions, the first being units'
 * initial facing.
 */
using UnityEngine;

namespace melritec.unity
{
    public static class Constants
    {
        public static Vector3 sEndOfWorldPos = new Vector3(0,100,0);
        public static Vector3 sUpDirection = new Vector3(0.8f,0,-0.6f);
        public static Vector3 sDownDirection = new Vector3(-0.7f,0,0.7f);
    }
}
