// Stand-in for Unity Ads (UnityEngine.Advertisements): every placement is ready and a shown ad ends Finished, unless a test says otherwise.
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

        /// <summary>Test-only: the state every placement reports (ready unless a test says otherwise).</summary>
        public static PlacementState Placement = PlacementState.Ready;

        static Advertisement()
        {
            Engine.Resetting += () =>
            {
                NextResult = ShowResult.Finished;
                Placement = PlacementState.Ready;
            };
        }

        public static bool isInitialized
        {
            // Always true in this stub; in Unity Ads it stays false until initialization has
            // finished.
            get { return true; }
        }

        public static bool IsReady()
        {
            return Placement == PlacementState.Ready;
        }

        public static bool IsReady(string placementId)
        {
            return Placement == PlacementState.Ready;
        }

        public static PlacementState GetPlacementState()
        {
            return Placement;
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            return Placement;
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
