// Stand-in for Unity Ads: no ad is shown. The example sets whether an ad is ready; a shown ad
// finishes when one is ready and fails when not.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool ready = true;
		public static bool IsReady (string placementId) => ready;
		public static void Show (string placementId, ShowOptions showOptions)
		{
			ShowResult result = ready ? ShowResult.Finished : ShowResult.Failed;
			Console.WriteLine ("ad " + placementId + " shown: " + result);
			showOptions.resultCallback (result);
		}
	}
}
