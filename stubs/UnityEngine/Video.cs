// Stand-in for the Unity engine (UnityEngine.Video): VideoPlayer, which prepares and then plays for a few seconds of game time once active.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        const float length = 3f;
        float start = float.MaxValue;

        public bool isPrepared { get { return Time.time > start; } }
        public bool isPlaying { get { return Time.time > start && Time.time <= start + length; } }

        public void Play() { start = Time.time; }

        internal override void OnEngineActivate() { Play(); }
    }
}
