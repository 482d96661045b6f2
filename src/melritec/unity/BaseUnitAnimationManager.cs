/*
 * Supplies empty virtual animation hooks for moving, shooting, hits, death, power-ups and idle, so
 * subclasses override only the ones they need; ShootEffect ends at once.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity
{
    public class BaseUnitAnimationManager : MonoBehaviour
    {
        // Animation hooks of a unit; UnitAnimationManager plays them
        public virtual void Move() { }
        public virtual void EndMoving() { }
        public virtual void Shoot() { }
        public virtual void Hit() { }
        public virtual void Death() { }
        public virtual void GotPowerup() { }
        public virtual void ActiveIdle() { }
        public virtual void ResetActiveIdle() { }
        public virtual IEnumerator ShootEffect() { yield break; }
    }
}
