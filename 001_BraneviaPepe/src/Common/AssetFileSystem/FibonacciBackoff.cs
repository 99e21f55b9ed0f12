using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem
{
	/// <summary>
	/// Represents a waiting time behavior that can be used to perform connection retries or delays when a service is busy.
	/// The waiting time is the sum of the two previous waiting times, starting with 1 second:
	/// 1 second, 2 seconds, 3 seconds, 5 seconds, 8 seconds, 13 seconds, 21 seconds, 34 seconds, ...
	/// Call the IncrementWaitingTime() method to change the waiting time to the next needed waiting time.
	/// Use the Reset() method to set the waiting time to 1 second.
	/// </summary>
	public class FibonacciBackoff : IFibonacciBackoff
	{
		private float _previousWaitingTime;

		/// <summary>
		/// Gets the current waiting time, in seconds.
		/// </summary>
		public float CurrentWaitingTime
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the number of attempts since the last reset.
		/// </summary>
		public int AttemptCount
		{
			get;
			private set;
		}

		public FibonacciBackoff()
		{
			Reset();
		}

		/// <summary>
		/// Resets the object to the initial state : the actual waiting time becomes 1 second and the attempt count becomes 0.
		/// </summary>
		public void Reset()
		{
			// Previous 0 with current 1 makes successive IncrementWaitingTime calls yield 1, 2, 3,
			// 5, 8 seconds.
			_previousWaitingTime = 0f;
			CurrentWaitingTime = 1f;
			AttemptCount = 0;
		}

		/// <summary>
		/// Changes the waiting time to the next waiting time, depending on the Fibonacci suite.
		/// </summary>
		public void IncrementWaitingTime()
		{
			// The sum must be taken before _previousWaitingTime is overwritten; reordering these
			// three lines would repeat or skip values.
			var newWaitingTime = _previousWaitingTime + CurrentWaitingTime;
			_previousWaitingTime = CurrentWaitingTime;
			CurrentWaitingTime = newWaitingTime;

			// Attempts are counted only here, so a value of n means n increments since the last
			// Reset.
			++AttemptCount;
		}
	}
}
