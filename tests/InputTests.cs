/*
 * Covers input handled at game level. Start toggles pause together with Time.timeScale, select
 * replaces the player even while paused, and south acts on a cutscene. The tests also check the
 * aim toggle, touch regions that switch Cinemachine look input on and off, and cursor locking on
 * desktop only. Last, they check that InputManager keeps a single instance and that OnDisableMe
 * stops its handlers.
 */
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using Xunit;

public class InputTests
{
    [Fact]
    public void StartPausesAndResumesSelectReloadsEvenWhenPausedSouthSkipsACutscene()
    {
        Game.Start();
        Game.Run("start 1");
        Assert.True(GameManager.Singleton.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Game.Run("start 0");
        Game.Run("start 1");
        Assert.False(GameManager.Singleton.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        // The game is paused again before select to show that select works while paused and sets
        // the time scale back to 1.
        Game.Run("start 0");
        Game.Run("start 1");

        GameObject oldPlayer = Game.Player;
        Game.Run("select 1");
        // Unity's bool conversion is false for a destroyed object, so this shows the old player is
        // gone. The new player answers the stick.
        Assert.False(oldPlayer);
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(GameManager.Singleton.GetComponent<InputManager>(), InputManager.Singleton);
        Game.Run("leftStick 1 0");
        Assert.True(Game.Player.transform.position.x < 0f);
        Assert.Equal(0f, oldPlayer.transform.position.x);

        // With the player dead and a cutscene playing, south is expected to leave the director in
        // the Paused state.
        Director.Singleton.Dir.Play();
        Game.Run("hit player 10 1");
        Game.Run("buttonSouth 1");
        Assert.Equal(PlayState.Paused, Director.Singleton.Dir.state);
    }

    [Fact]
    public void AimToggleHoldsAimingUntilToggledOff()
    {
        Game.Start();
        Player player = Game.Player.GetComponent<Player>();
        // With the toggle on, releasing the left trigger keeps the player aiming. Toggling again
        // turns aiming off.
        Game.Run("toggle");
        Game.Run("leftTrigger 1");
        Game.Run("leftTrigger 0");
        Assert.True(player.IsAiming);
        Game.Run("toggle");
        Assert.False(player.IsAiming);
    }

    [Fact]
    public void TouchInTheLeftStripTurnsLookOffElsewhereOnAndTheDesktopCursorIsLocked()
    {
        Game.Start();
        CinemachineInputAxisController axis = Game.Camera.GetComponent<CinemachineInputAxisController>();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);

        // A touch at x 500 falls in the strip that turns look off, and one at x 600 is outside it
        // and turns look on. A touch command with no coordinates turns look back on.
        foreach ((string line, bool look) in new[] { ("touch 500 50", false), ("touch 600 50", true), ("touch 500 50", false), ("touch", true) })
        {
            Game.Run(line);
            Assert.Equal(look, axis.enabled);
        }
        // With no mouse, look is expected to stay off. A fresh Mouse is then put back for the
        // steps that follow.
        Mouse.current = null;
        Game.Run("");
        Mouse.current = new Mouse();
        Assert.False(axis.enabled);

        // On a mobile platform the cursor is not relocked.
        Application.isMobilePlatform = true;
        Cursor.lockState = CursorLockMode.None;
        Game.Run("");
        Application.isMobilePlatform = false;
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void ASecondInputManagerGoesAndNoHandlerFiresAfterOnDisableMe()
    {
        Game.Start();
        // After OnDisableMe, neither start nor north has any effect: the game stays unpaused and
        // the projectile stays Bolt.
        InputManager.Singleton.OnDisableMe();
        Game.Run("start 1");
        Game.Run("buttonNorth 1");
        Assert.False(GameManager.Singleton.IsPaused);
        Assert.Equal("Bolt", Game.Player.GetComponent<Player>().CurrentProjectile.name);

        Game.Start();
        InputManager first = InputManager.Singleton;
        // The static _controls is saved before the duplicate is added and put back afterwards, so
        // the first instance keeps the controls it started with.
        Controls controls = InputManager._controls;
        GameObject second = new GameObject("Second Input Manager");
        second.AddComponent<InputManager>();
        Game.Run("");
        InputManager._controls = controls;
        // The duplicate object is destroyed, and Singleton still points at the first instance.
        Assert.False(second);
        Assert.Same(first, InputManager.Singleton);
    }
}
