/*
 * Exercises Health through Game.Run hit and heal commands and through direct calls. Private fields
 * are read with Game.Get and overridden with Game.Set before each effect is checked. The tests
 * cover damage with its sound, animation and delayed effects; the invulnerability window; stun
 * length by power and while paused; death, lives and Revive; healing up to the maximum; loot
 * drops; and the floating health bar. Enemy fetches the Health on the current Game.Enemy each
 * time, so it follows whatever object the latest Game.Start set up.
 */
using TMPro;
using UnityEngine;
using Xunit;
using static GamepadTests;

public class HealthTests
{
    static Health Enemy { get => Game.Enemy.GetComponent<Health>(); }

    [Fact]
    public void DamageLowersHealthTurnsToTheHitSpawnsEffectsLaterAndOpensARecoveryWindow()
    {
        Game.Start();
        Health enemy = Enemy;
        int taken = 0;
        enemy.OnDamageTaken += (damage, direction, power, duration) => taken += damage;

        // A hit of 3 against a starting health of 10 leaves 7. The handler adds up the damage
        // argument, so taken == 3 shows the event fired once.
        Game.Run("hit enemy 3 1");
        Assert.Equal(7, enemy.CurrentHealth);
        Assert.Equal(3, taken);
        AudioSource sound = Game.Get<AudioSource>(enemy, "_takeDamageSound");
        Assert.True(sound.isPlaying && sound.pitch >= 0.7f && sound.pitch <= 1.3f);
        Assert.True(Game.Enemy.GetComponent<Animator>().GetBool("Take Damage") && Game.Enemy.GetComponent<Animator>().GetBool("Is Damaged"));
        // The enemy should turn to face the hit, about 180 degrees of yaw, checked to three
        // decimals.
        Assert.Equal(180f, System.Math.Abs(Game.Enemy.transform.rotation.eulerAngles.y), 3);
        Assert.Equal(0, Active("Hurt Effect"));
        // Hurt Effect appears only after a delay. By 0.25 seconds it and one Hit Effect are
        // active.
        Game.Run("wait 0.25");
        Assert.Equal(1, Active("Hurt Effect"));
        Assert.Equal(1, Active("Hit Effect"));

        // A second hit straight away is ignored and health stays at 7. After 1.3 more seconds the
        // window has closed, so the next hit brings health to 4.
        Game.Run("hit enemy 3 1");
        Assert.Equal(7, enemy.CurrentHealth);
        Game.Run("wait 1.3");
        Game.Run("hit enemy 3 1");
        Assert.Equal(4, enemy.CurrentHealth);
        Game.Run("wait 1.6");
        // Setting IsInvinsible directly also blocks damage, so health stays at 4.
        enemy.IsInvinsible = true;
        Game.Run("hit enemy 3 1");
        Assert.Equal(4, enemy.CurrentHealth);
    }

    [Fact]
    public void StunLastsByPowerIsHeldWhilePausedAndSkippedAtOneHealth()
    {
        Game.Start();
        Health enemy = Game.Set(Enemy, "_recoverStunHard", 3f);
        int recovered = 0;
        enemy.OnRecover += () => recovered++;

        // Each pair is a power and its expected StunRecoverTime, with _recoverStunHard set to 3.
        // Power 10 gives 3, power from 5.1 to 9.9 gives 1.7, and power 5 gives 0.5.
        foreach ((float power, float stun) in new[] { (5.1f, 1.7f), (9.9f, 1.7f), (10f, 3f), (5f, 0.5f) })
        {
            enemy.TakeDamage(1, Vector3.zero, Vector3.zero, power, 0f);
            Assert.Equal(stun, enemy.StunRecoverTime);
        }
        // The last stun of 0.5 seconds must not run out during 3 seconds of pause. Once the game
        // is unpaused, 1.8 seconds ends it and OnRecover fires exactly once.
        Game.Run("start 1");
        Game.Run("wait 3");
        Assert.True(enemy.IsStunned);
        Game.Run("start 0");
        Game.Run("start 1");
        Game.Run("wait 1.8");
        Assert.False(enemy.IsStunned);
        Assert.Equal(1, recovered);

        // With health at 1, even a zero-damage hit with 12 as its second number leaves the enemy
        // unstunned.
        Game.Set(enemy, "_currentHealth", 1);
        Game.Run("hit enemy 0 12");
        Assert.False(enemy.IsStunned);
    }

    [Fact]
    public void DeathTakesALifeThenEffectsAndTheObjectGoesUnlessMaxHealthIsZero()
    {
        Game.Start();
        Health enemy = Enemy;
        int left = -1;
        enemy.OnDeath += (health, point, direction, power) => left = health;

        // A hit of 12 against 10 health kills the enemy. OnDeath reports 0 health and the lives
        // left drop to 2.
        Game.Run("hit enemy 12 1");
        Assert.True(enemy.IsDead);
        Assert.Equal(0, left);
        Assert.Equal(2, enemy.LivesRemaining);
        Assert.True(Game.Get<AudioSource>(enemy, "_deathSound").isPlaying);
        // Death effects come in stages: a second Hit Effect by 0.5 seconds, then after 1.3 more
        // seconds a Smoke Poof, and the object is disabled.
        Game.Run("wait 0.5");
        Assert.Equal(2, Active("Hit Effect"));
        Game.Run("wait 1.3");
        Assert.Equal(1, Active("Smoke Poof"));
        Assert.False(Game.Enemy.activeSelf);
        // Hits on a dead enemy leave its health at 0 until Revive restores it to 10.
        Game.Run("hit enemy 3 1");
        Assert.Equal(0, enemy.CurrentHealth);
        enemy.Revive();
        Assert.False(enemy.IsDead);
        Assert.Equal(10, enemy.CurrentHealth);
        Game.Enemy.SetActive(true);
        // After a second death and revive the enemy still takes damage normally, so a hit of 3
        // leaves 7.
        Game.Run("hit enemy 12 12");
        Game.Run("wait 1.8");
        enemy.Revive();
        Game.Enemy.SetActive(true);
        Game.Run("hit enemy 3 1");
        Assert.Equal(7, enemy.CurrentHealth);

        // With _maxHealth set to 0, the player does not die even from a hit larger than its
        // health.
        Health player = Game.Set(Game.Player.GetComponent<Health>(), "_maxHealth", 0);
        Game.Run("hit player 12 1");
        Assert.False(player.IsDead);
    }

    [Fact]
    public void HealAddsBelowMaxUpToMax()
    {
        Game.Start();
        // 10 - 3 + 2 = 9. Adding 5 more then stops at the maximum of 10.
        Game.Run("hit player 3 1");
        Game.Run("heal player 2");
        Assert.Equal(9, Game.Player.GetComponent<Health>().CurrentHealth);
        Game.Run("heal player 5");
        Assert.Equal(10, Game.Player.GetComponent<Health>().CurrentHealth);
    }

    [Fact]
    public void LootDropsOnDeathAtTheLootIndexOrOnEveryHitUnlessTheBoxForbids()
    {
        Game.Start();
        // With _isInvinsibleOnDamage off, back-to-back hits all land. Hits of 3 then 7 take the
        // enemy from 10 to 0, and the coin drops only at death.
        Game.Set(Enemy, "_isInvinsibleOnDamage", false);
        Game.Run("hit enemy 3 1");
        Assert.Equal(0, Active("Coin"));
        Game.Run("hit enemy 7 1");
        Assert.Equal(1, Active("Coin"));

        Game.Start();
        Health enemy = Game.Set(Enemy, "_isInvinsibleOnDamage", false, "_randomize", true);
        Assert.False(Game.Get<bool>(enemy, "_dropsLootOnDeath"));
        // Damage of 9 minus _lootIndex leaves health at 1 + _lootIndex, one above the index, so no
        // coin drops yet. One more point reaches the index and drops one coin.
        Game.Run($"hit enemy {9 - Game.Get<int>(enemy, "_lootIndex")} 1");
        Assert.Equal(0, Active("Coin"));
        Game.Run("hit enemy 1 1");
        Assert.Equal(1, Active("Coin"));
        // With _randomize off, every hit drops a coin, even one of zero damage, until the
        // LootBox's _canDropLoot is cleared.
        Game.Set(enemy, "_randomize", false);
        Game.Run("hit enemy 0 1");
        Assert.Equal(2, Active("Coin"));
        Game.Set(Game.Enemy.GetComponent<LootBox>(), "_canDropLoot", false);
        Game.Run("hit enemy 0 1");
        Assert.Equal(2, Active("Coin"));
    }

    [Fact]
    public void BarShowsNearOnTheSameFloorAndHidesFarOnAnotherFloorInCutscenesAndWhenThePlayerDies()
    {
        Game.Start();
        // 37 of 50 is shown as 74.0%. After an empty Game.Run, the bar is active and parented
        // under TopLeft.
        Health enemy = Game.Set(Enemy, "_maxHealth", 50, "_currentHealth", 37);
        GameObject bar = Game.Get<GameObject>(enemy, "_healthBarInstance");
        Game.Run("");
        Assert.True(bar.activeSelf && bar.transform.parent == Game.TopLeft.transform);
        Assert.Equal("74.0%", Game.Get<TextMeshProUGUI>(enemy, "_healthPercentageUI").text);

        // The bar hides when the player is 21 units back on z, or 6 units up on another floor, and
        // shows again at the origin.
        foreach ((Vector3 position, bool shown) in new[] { (new Vector3(0, 0, -21), false), (new Vector3(0, 6, 10), false), (Vector3.zero, true) })
        {
            Game.Player.transform.position = position;
            Game.Run("");
            Assert.Equal(shown, bar.activeSelf);
        }
        // Playing the Director's cutscene hides the bar, and it stays hidden after the player
        // dies.
        Director.Singleton.Dir.Play();
        Assert.False(bar.activeSelf);
        Game.Run("hit player 10 1");
        Assert.False(bar.activeSelf);
    }
}
