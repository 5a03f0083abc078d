/*
 * Checks that gamepad commands sent through Game.Run move the player, make it jump, fire, turn the
 * camera, aim and switch projectiles. It also checks that the same inputs do nothing while the
 * game is paused or after the player dies. Active counts live clones by their "(Clone)" name and
 * is shared with the other test classes through using static. Test parallelization is off for the
 * whole assembly, so tests that share the same static game state run one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GamepadTests
{
    /// <summary>Active pooled copies of a prefab.</summary>
    public static int Active(string prefab) =>
        Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.gameObject.name == prefab + "(Clone)");

    [Fact]
    public void ButtonsAndSticksReachThePlayerAndCameraUnlessPausedOrDead()
    {
        Game.Start();
        Player player = Game.Player.GetComponent<Player>();

        // A positive x on the left stick is expected to move the player toward negative x.
        Game.Run("leftStick 1 0");
        Assert.True(Game.Player.transform.position.x < 0f);
        Game.Run("leftStick 0 0");
        Game.Run("buttonSouth 1");
        Game.Run("wait 0.2");
        Assert.True(Game.Player.transform.position.y > 0f);
        Game.Run("buttonSouth 0");
        // Two seconds after the button is released, the player should be back on the ground at
        // exactly y zero.
        Game.Run("wait 2");
        Assert.Equal(0f, Game.Player.transform.position.y);
        Game.Run("rightTrigger 1");
        Assert.Equal(1, Active("Bolt"));
        Game.Run("rightTrigger 0");
        Game.Run("rightStick 1 0");
        Assert.True(Game.Camera.transform.rotation.eulerAngles.y > 0f);
        Game.Run("rightStick 0 0");
        Game.Run("leftTrigger 1");
        Assert.True(player.IsAiming);
        Game.Run("leftTrigger 0");
        Assert.False(player.IsAiming);
        Game.Run("buttonNorth 1");
        Assert.Equal("Rocket", player.CurrentProjectile.name);
        Game.Run("buttonEast 1");
        Assert.Equal("Bolt", player.CurrentProjectile.name);

        // From here the game is paused, so the position and the single bolt from before must stay
        // as they were, and look input must stay zero.
        Game.Run("start 1");
        Vector3 position = Game.Player.transform.position;
        Game.Run("leftStick 1 0");
        Game.Run("buttonSouth 1");
        Game.Run("rightTrigger 1");
        Assert.Equal(position, Game.Player.transform.position);
        Assert.Equal(1, Active("Bolt"));
        Assert.Equal(Vector2.zero, GameManager.Singleton.Cam.LookInput);

        Game.Run("leftStick 0 0");
        Game.Run("start 0");
        // A second press unpauses the game. A hit of 10 then kills the player, whose health starts
        // at 10 (see the heal test), and after that stick input no longer moves it.
        Game.Run("start 1");
        Assert.False(GameManager.Singleton.IsPaused);
        Game.Run("hit player 10 1");
        Game.Run("leftStick 1 0");
        Assert.Equal(position, Game.Player.transform.position);
    }
}
