// Stand-in for Unity Timeline's PlayableDirector: a clock that plays to its duration; nothing is animated.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : MonoBehaviour
    {
        public double time;
        public double duration = 1;
        public PlayState state { get; private set; }

        public void Play() { state = PlayState.Playing; }
        public void Stop() { time = 0; state = PlayState.Paused; }
        public void Evaluate() { }

        void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }
    }
}
