/*
 * Tracks one task slot that a player level unlocks and maps its task's state to Locked, Empty,
 * Busy or Complete. State is recomputed only inside SetPlayerLevel and SetTask, so a change in the
 * task's own state shows only after one of them runs again.
 */
namespace Branevia.Pepe.Business.Gameplay.CharacterTasks
{
	public class CharacterTaskSlot
	{
		public enum EStates
		{
			Locked,
			Empty,
			Busy,
			Complete
		}

		public readonly int RequiredPlayerLevelToUnlock;

		public EStates CurrentState { get; private set; }

		public CharacterTask Task { get; private set; }

		private int _currentPlayerLevel;

		public CharacterTaskSlot(int requiredPlayerLevelToUnlock, int currentPlayerLevel)
		{
			RequiredPlayerLevelToUnlock = requiredPlayerLevelToUnlock;
			SetPlayerLevel(currentPlayerLevel);
		}

		public bool SetPlayerLevel(int currentPlayerLevel)
		{
			// The same level returns false without recomputing the state.
			if (_currentPlayerLevel == currentPlayerLevel)
			{
				return false;
			}

			_currentPlayerLevel = currentPlayerLevel;
			return UpdateState();
		}

		public bool SetTask(CharacterTask characterTask)
		{
			var lastTask = Task;
			Task = characterTask;

			var result = UpdateState();
			if (result == false)
			{
				// Also returns true when the task reference changed even though the slot state did
				// not.
				result = !ReferenceEquals(lastTask, Task);
			}

			return result;
		}

		private bool UpdateState()
		{
			var lastState = CurrentState;
			CurrentState = GetCurrentState();
			return lastState != CurrentState;
		}

		private EStates GetCurrentState()
		{
			if (RequiredPlayerLevelToUnlock > _currentPlayerLevel)
			{
				return EStates.Locked;
			}

			if (Task == null)
			{
				return EStates.Empty;
			}

			// Claimable and Claiming both show as Complete; every other task state, locked ones
			// included, shows as Busy.
			return (Task.CurrentState == CharacterTask.EState.Claimable || (Task.CurrentState == CharacterTask.EState.Claiming)) ? EStates.Complete : EStates.Busy;
		}
	}
}
