// Stand-in for Unity Ads (UnityEngine.Advertisements): every placement is ready and a shown ad ends Finished.
using System;
using UnityEngine.Host;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public enum PlacementState
    {
        Ready,
        NotAvailable,
        Disabled,
        Waiting,
        NoFill
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Test-only: how the next shown ad ends (afterwards ads end Finished again).</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        static Advertisement()
        {
            Engine.Resetting += () => NextResult = ShowResult.Finished;
        }

        public static bool isInitialized
        {
            get { return true; }
        }

        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static PlacementState GetPlacementState()
        {
            return PlacementState.Ready;
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            return PlacementState.Ready;
        }

        public static void Show(ShowOptions showOptions)
        {
            Show(null, showOptions);
        }

        // The ad plays for one frame, then its result arrives, as the real ad answers after it has played.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = NextResult;
            NextResult = ShowResult.Finished;
            var ad = new GameObject("Advertisement");
            Object.DontDestroyOnLoad(ad);
            ad.AddComponent<AdPlayback>().Begin(result, showOptions != null ? showOptions.resultCallback : null);
        }
    }

    internal class AdPlayback : MonoBehaviour
    {
        private ShowResult result;
        private Action<ShowResult> callback;

        internal void Begin(ShowResult result, Action<ShowResult> callback)
        {
            this.result = result;
            this.callback = callback;
        }

        private void Update()
        {
            Destroy(gameObject);
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
