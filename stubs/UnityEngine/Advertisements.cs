// Stand-in for the Unity engine's ads package (UnityEngine.Advertisements): an ad "shows" for a frame and reports Finished through the callback.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // The result the next shown ad reports (tests may set Skipped or Failed).
        public static ShowResult nextResult = ShowResult.Finished;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement.Show " + placementId);
            var runner = new GameObject("Advertisement").AddComponent<AdRunner>();
            runner.StartCoroutine(runner.Report(options));
        }

        class AdRunner : MonoBehaviour
        {
            internal IEnumerator Report(ShowOptions options)
            {
                yield return null;
                var result = nextResult;
                Destroy(gameObject);
                if (options != null && options.resultCallback != null) options.resultCallback(result);
            }
        }
    }
}
