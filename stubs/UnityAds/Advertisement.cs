// Stand-in for Unity Ads 2.x (UnityEngine.Advertisements): supported, initialised on request,
// "shows" an ad by printing and answers Finished.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public enum PlacementState { READY, NOT_AVAILABLE, WAITING }

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		// Stand-in only: ads left to show (-1 = unlimited), whether the network is ready, what was shown.
		public static int fillsLeft = -1;
		public static bool ready = true;
		public static string lastShown;
		public static int shownCount;

		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId) {
			isInitialized = true;
		}

		public static bool IsReady(string placementId) {
			return isInitialized && ready && fillsLeft != 0;
		}

		public static PlacementState GetPlacementState() {
			if (!isInitialized) return PlacementState.WAITING;
			if (fillsLeft == 0) return PlacementState.NOT_AVAILABLE;
			return ready ? PlacementState.READY : PlacementState.WAITING;
		}

		public static void Show(string placementId, ShowOptions showOptions) {
			Action<ShowResult> done = showOptions != null ? showOptions.resultCallback : null;
			if (!IsReady(placementId)) {
				if (done != null) done(isInitialized ? ShowResult.Skipped : ShowResult.Failed);
				return;
			}
			if (fillsLeft > 0) fillsLeft--;
			lastShown = placementId;
			shownCount++;
			Console.WriteLine("Ad shown: " + placementId);
			if (done != null) done(ShowResult.Finished);
		}

		// Stand-in only: back to the state before Initialize.
		public static void Reset() {
			isInitialized = false;
			fillsLeft = -1;
			ready = true;
			lastShown = null;
			shownCount = 0;
		}
	}
}
