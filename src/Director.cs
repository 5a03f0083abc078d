/*
 * Keeps one scene-wide handle to the PlayableDirector set in the inspector. Skipping stops it only
 * while it plays and leaves a paused director alone.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Plays the game's cutscenes through one PlayableDirector.
/// </summary>
public class Director : MonoBehaviour
{
    [SerializeField] private PlayableDirector _dir;

    public static Director Singleton { get; private set; }
    public PlayableDirector Dir { get => _dir; }

    void Awake()
    {
        Singleton = this;
    }

    public void SkipCurrentCutscene()
    {
        if (_dir.state == PlayState.Playing)
        {
            _dir.Stop();
        }
    }
}
