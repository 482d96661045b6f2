using UnityEngine;
using System.Collections;

namespace melritec.unity
{
	// The other half of BaseUnit: the steps of a move and a shot that Unit overrides
	public partial class BaseUnit
	{
		public virtual void Move(Vector3[] path, EndOfTaskDelegate moveEnd = null)
		{
			movePath = path;
			// The path must not be null. A one-point path gives -1 here.
			movePathStep = path.Length - 2;
			mthMoveEnd = moveEnd;
		}

		// Called every frame while movePath is set; path[0] is the goal
		protected virtual void updateMoving()
		{
			// The base version jumps straight to the goal and ends the move in the same frame.
			transform.position = movePath[0];
			EndUnitMove();
		}

		protected virtual void EndUnitMove()
		{
			// This is cleared before the callbacks run, so IsMoving already reads false inside
			// them and Update stops calling updateMoving.
			movePath = null;
			OnMoveEnd();
			if (mthMoveEnd != null)
				mthMoveEndCall();
			if (EndMove != null)
				EndMove(this);
		}

		protected virtual void OnMoveEnd()
		{
		}

		// Started once the unit faces shootTarget
		protected virtual IEnumerator getShooting()
		{
			// Clearing shootTarget stops updateRotation from starting this coroutine again next
			// frame. shootTarget_ keeps IsShooting true until the delay ends.
			shootTarget = null;
			shootTarget_.TakeDamage(damage);
			yield return new WaitForSeconds(GetDelayAnimation());
			shootTarget_ = null;
			if (mthShootEnd != null)
			{
				mthShootEnd(this, TaskType.Shoot);
				mthShootEnd = null;
			}
			// Ammo is spent only after the shot completes, and it never drops below zero.
			if (curAmmo > 0)
				curAmmo--;
			if (EndShoot != null)
				EndShoot(this);
			OnShootEnd();
		}

		// Seconds a shot takes
		public virtual float GetDelayAnimation()
		{
			return 0;
		}

		protected virtual void OnShootEnd()
		{
		}

		// A hit lands after the shell's flight
		protected virtual IEnumerator WaitFlyTime(int dmg)
		{
			yield return new WaitForSeconds(flyTime);
			// Damage lands only after the shared flyTime. Death is handled before the bar is
			// refreshed.
			curHealth -= dmg;
			if (curHealth <= 0)
				DestroyTarget();
			updateHealth();
		}

		protected virtual void DestroyTarget()
		{
			OnDeath();
		}

		// Predicted damage on the enemies' health bars
		public virtual void ShowPossibleDmg()
		{
		}

		public virtual void ClearPossibleDmg()
		{
		}
	}
}
