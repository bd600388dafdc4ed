using UnityEngine;

namespace RespClasses {
	/// <summary>
	/// The answer of a PlayFab call that completes later. A coroutine waits for it with
	/// "yield return result.Wait ();" and then reads success.
	/// </summary>
	public class Result {
		public bool success { get; private set; }
		public bool isDone { get; private set; }

		public void Complete (bool _success) {
			success = _success;
			isDone = true;
		}

		/// <summary>
		/// Keeps the coroutine waiting until Complete was called; done at once if it already was.
		/// </summary>
		public CustomYieldInstruction Wait () {
			return new WaitForResult (this);
		}

		class WaitForResult : CustomYieldInstruction {
			Result result;

			public WaitForResult (Result _result) {
				result = _result;
			}

			public override bool keepWaiting {
				get { return !result.isDone; }
			}
		}
	}
}
