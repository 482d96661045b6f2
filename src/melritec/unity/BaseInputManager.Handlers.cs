using UnityEngine;

namespace melritec.unity
{
	// The other half of BaseInputManager: what a tap does; InputManager overrides it for the game
	public partial class BaseInputManager
	{
		// state false unselects
		public virtual void SelectUnit(BaseObject unitObj, bool state = false)
		{
			selectedUnit = state ? unitObj : null;
		}

		// mode: 1 pressed, 2 held or moved, 0 released
		protected virtual void updateInputClick(int mode, Vector3 pos)
		{
			// Only a release selects; press and hold do nothing here.
			if (mode == 0)
				processMouseClick(pos);
		}

		protected virtual void processMouseClick(Vector3 pos)
		{
			// Whatever getMouseClickObject returns replaces the current selection.
			SelectUnit(getMouseClickObject(pos), true);
		}

		protected virtual void StartNextRound()
		{
		}

		// A unit finished moving or shooting
		public virtual void EndOfTask(BaseUnit unit, TaskType tt)
		{
			EnableMovingInput = true;
		}

		protected virtual void ProcessTurnChange()
		{
			StartNextRound();
		}
	}
}
