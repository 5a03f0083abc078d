// Stands in for Unity's Timeline (UnityEngine.Playables), TextMeshPro (TMPro) and Cinemachine
// (Unity.Cinemachine): only what the game's scripts call.
using System;
using UnityEngine;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public PlayState state;
        public event Action<PlayableDirector> played;

        public void Play()
        {
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Stop() => state = PlayState.Paused;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineInputAxisController : Behaviour { }
}
