/*
 * Sets itself as the shared instance on Awake. On Start it collects the active Health and
 * Interactor components once, so objects activated later are never driven. It then subscribes
 * pausing to the input manager and starts that manager. Each LateUpdate runs the input manager's
 * late step first, then every collected Health, then every Interactor. Pausing sets the time scale
 * to 0, which zeroes frame time, and restart sets it back to 1 before reloading the active build
 * index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game: hands the InputManager its player, toggles pause and drives every LateUpdateMe
/// each frame.
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField] private Player _player;
    [SerializeField] private CameraController _cam;
    private bool _isPaused;
    private Health[] _healths;
    private Interactor[] _interactors;

    public static GameManager Singleton { get; private set; }
    public Player Player { get => _player; }
    public CameraController Cam { get => _cam; }
    public bool IsPaused { get => _isPaused; }

    void Awake()
    {
        Singleton = this;
    }

    void Start()
    {
        _healths = FindObjectsByType<Health>(FindObjectsSortMode.None);
        _interactors = FindObjectsByType<Interactor>(FindObjectsSortMode.None);
        InputManager.Singleton.OnPause += TogglePause;
        InputManager.Singleton.StartMe();
    }

    void LateUpdate()
    {
        InputManager.Singleton.LateUpdateMe();

        foreach (Health health in _healths)
        {
            health.LateUpdateMe();
        }

        foreach (Interactor interactor in _interactors)
        {
            interactor.LateUpdateMe();
        }
    }

    void OnDisable()
    {
        InputManager.Singleton.OnDisableMe();
    }

    private void TogglePause()
    {
        _isPaused = !_isPaused;
        Time.timeScale = _isPaused ? 0f : 1f;
    }

    public void RestartGame()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
