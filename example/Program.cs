// The start: plays Unity's part. It builds the scene at build index 0 (serialized fields set as the scene
// loader and inspector do), runs one frame per typed line and prints a status line after it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

public static class Game
{
    /// <summary>
    /// One frame is a sixtieth of a second; "wait 0.5" becomes Math.Round(0.5 × 60) = 30 frames,
    /// and any shorter wait still runs one frame.
    /// </summary>
    public const float FrameLength = 1f / 60f;
    /// <summary>
    /// Reaches private instance fields, where the scripts keep their serialized settings.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Reassigned by Build on every scene load, so after a restart these point at the new objects.
    /// </summary>
    public static GameObject Player, Enemy, Door, Camera, TopLeft;

    public static void Main()
    {
        // CreateLayers runs at once, outside any frame; the first scene load destroys this object,
        // while LayerMask's static name table survives it.
        new GameObject("Layer Manager").AddComponent<LayerManager>().CreateLayers();
        // Range(8, 24) covers user layers 8 to 31; an empty name marks an unnamed layer.
        Console.WriteLine("User layers: " + string.Join(", ", Enumerable.Range(8, 24).Where(i => LayerMask.LayerToName(i) != "").Select(i => i + " " + LayerMask.LayerToName(i))));
        Start();
        Console.WriteLine(Status());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>Launches the game: loads the scene at build index 0 and runs its first frame.</summary>
    public static void Start()
    {
        // Both are static and outlive a scene, so a leftover pause or simulated touch is cleared
        // here.
        Time.timeScale = 1f;
        Touchscreen.current = null;
        // GameManager.RestartGame reloads the active build index, so it also rebuilds through this
        // entry.
        SceneManager.builders[0] = Build;
        // LoadScene only records the index; old objects are destroyed and Build runs at the start
        // of the next Engine.Step, hence the step below.
        SceneManager.LoadScene(0);
        Engine.Step(FrameLength);
    }

    /// <summary>Sets serialized fields by name, then calls OnValidate as the inspector does.</summary>
    public static T Set<T>(T target, params object[] fields)
    {
        // Arguments come as name, value pairs; a misspelled name makes GetField return null and
        // SetValue throw.
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], Fields).SetValue(target, fields[i + 1]);
        }
        // Runs once, after every pair is set, and only if T has an OnValidate.
        typeof(T).GetMethod("OnValidate", Fields)?.Invoke(target, null);
        return target;
    }

    public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Fields).GetValue(target);

    static void Build()
    {
        GameObject prefabs = new GameObject("Prefabs");
        // The holder is inactive, so its children are never awoken or found by FindObjectsByType;
        // only copies made from them take part in frames.
        prefabs.SetActive(false);
        GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.transform.parent = prefabs.transform;
            return prefab;
        }
        GameObject bar = Prefab("Health Bar"), text = Prefab("Health Percentage"), hurt = Prefab("Hurt Effect"), hit = Prefab("Hit Effect");
        // Order matters below: index 3 is the Coin loot, 4 and 5 the Bolt and Rocket loadout.
        GameObject[] pooled = { hurt, hit, Prefab("Smoke Poof"), Prefab("Coin"), Prefab("Bolt"), Prefab("Rocket") };
        text.AddComponent<TextMeshProUGUI>();

        GameObject game = new GameObject("Game");
        Set(game.AddComponent<Director>(), "_dir", game.AddComponent<PlayableDirector>());
        // Pools are keyed by prefab name, which is how the loadout and loot prefabs are found at
        // spawn time; three copies each makes 18 objects.
        Set(game.AddComponent<ObjectPooler>(), "_pools", pooled.Select(p => new ObjectPooler.Pool { prefab = p, size = 3 }).ToList());
        Camera = new GameObject("Camera");
        CinemachineInputAxisController axis = Camera.AddComponent<CinemachineInputAxisController>();
        TopLeft = new GameObject("Top Left");

        GameObject Character(string name, Vector3 position)
        {
            GameObject character = new GameObject(name);
            character.transform.position = position;
            character.AddComponent<Collider>();
            character.AddComponent<Animator>();
            Health health = Set(character.AddComponent<Health>(), "_maxHealth", 10, "_maxLife", 3, "_rotateOnDamage", true, "_hurtFXPoint", character.transform,
                "_hurtEffect", hurt, "_damageEffect", hit, "_deathSound", character.AddComponent<AudioSource>(), "_takeDamageSound", character.AddComponent<AudioSource>());
            health.OnDamageTaken += (damage, direction, power, duration) => Console.WriteLine($"{name} takes {damage} damage at power {power}; stunned {health.IsStunned}");
            health.OnDeath += (left, point, direction, power) => Console.WriteLine($"{name} dies with {left} health; lives {health.LivesRemaining}");
            health.OnRecover += () => Console.WriteLine($"{name} recovers from the stun");
            return character;
        }

        Player = Character("Player", Vector3.zero);
        // Player requires Health and Interactor; Health already exists, so only an Interactor is
        // added.
        Set(Player.AddComponent<Player>(), "_loadout", new List<GameObject> { pooled[4], pooled[5] });
        // Ten units along z, so a hit on the enemy has direction (0, 0, 10).
        Enemy = Character("Enemy", new Vector3(0f, 0f, 10f));
        Set(Enemy.GetComponent<Health>(), "_isInvinsibleOnDamage", true, "_showInHUD", true, "_topLeft", TopLeft, "_healthBarPrefab", bar,
            "_healthPercentagePrefab", text, "_dropsLoot", true, "_dropsLootOnDeath", true, "_lootBox", Set(Enemy.AddComponent<LootBox>(), "_lootPrefab", pooled[3]));

        Door = new GameObject("Door");
        Door.transform.position = new Vector3(1f, 0f, 0f);
        Door.AddComponent<Collider>();
        Interactor door = Door.AddComponent<Interactor>();
        door.OnInteract += () =>
        {
            Console.WriteLine("Door opens");
            // Status reports this slot as "door tracks Player".
            door.ObjectsInRadius[0] = Player;
        };

        // Every Awake in a step finishes before any Start, so GameManager.Start can use
        // InputManager.Singleton though InputManager is added after it.
        Set(game.AddComponent<GameManager>(), "_player", Player.GetComponent<Player>(), "_cam", Camera.AddComponent<CameraController>());
        Set(game.AddComponent<InputManager>(), "_axisController", axis);
    }

    /// <summary>Takes one typed line, runs its frames and returns the status line.</summary>
    public static string Run(string line)
    {
        // A blank line has no words and falls to case null, which only runs a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        int frames = 1;

        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                frames = Math.Max(1, (int)Math.Round(Number(1) / FrameLength));
                break;
            case "hit":
                // Any word but "player" targets the enemy; the direction points from the other
                // character to the target, and the hit point is the target's position.
                GameObject target = words[1] == "player" ? Player : Enemy, attacker = target == Player ? Enemy : Player;
                target.GetComponent<Health>().TakeDamage(int.Parse(words[2]), target.transform.position, target.transform.position - attacker.transform.position, Number(3), 0f);
                break;
            case "heal":
                (words[1] == "player" ? Player : Enemy).GetComponent<Health>().AddHealth(int.Parse(words[2]));
                break;
            case "cutscene":
                Director.Singleton.Dir.Play();
                Console.WriteLine("Cutscene plays; enemy bar shown " + Get<GameObject>(Enemy.GetComponent<Health>(), "_healthBarInstance").activeSelf);
                break;
            case "toggle":
                InputManager.Singleton.Toggle();
                break;
            case "touch":
                // "touch x y" presses the first touch at (x, y); fewer than two numbers release it
                // at (0, 0).
                Touchscreen.current ??= new Touchscreen();
                if (Touchscreen.current.touches.Count == 0) { Touchscreen.current.touches.Add(new TouchControl()); }
                Touchscreen.current.touches[0].press.isPressed = words.Length > 2;
                Touchscreen.current.touches[0].position.value = words.Length > 2 ? new Vector2(Number(1), Number(2)) : Vector2.zero;
                break;
            default:
                // Any other word is a gamepad control: "leftStick 0 1" sets a Vector2,
                // "buttonSouth 1" a float, and the value stays until set again.
                InputSystem.SetControl("<Gamepad>/" + words[0], words.Length > 2 ? (object)new Vector2(Number(1), Number(2)) : Number(1));
                break;
        }

        // Input is applied before the frames run, so the returned status shows its effect.
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(FrameLength);
        }
        return Status();
    }

    public static string Status()
    {
        Player player = Player.GetComponent<Player>();
        Health enemy = Enemy.GetComponent<Health>();
        GameObject bar = Get<GameObject>(enemy, "_healthBarInstance");
        // Active pooled copies are counted by name, as "2 Bolt(Clone)"; names starting with
        // "Health" are left out.
        return $"player {Player.transform.position} health {player.Health.CurrentHealth} lives {player.Health.LivesRemaining} aiming {player.IsAiming} "
            + $"projectile {(player.CurrentProjectile ? player.CurrentProjectile.name : "-")} | enemy {(Enemy.activeSelf ? "" : "gone, ")}health {enemy.CurrentHealth} bar {(bar.activeSelf ? "shown" : "hidden")} "
            + $"{Get<TextMeshProUGUI>(enemy, "_healthPercentageUI").text} | paused {GameManager.Singleton.IsPaused} cutscene {Director.Singleton.Dir.state} | camera {Camera.transform.rotation.eulerAngles} "
            + $"look {Camera.GetComponent<CinemachineInputAxisController>().enabled} | door tracks {(Door.GetComponent<Interactor>().ObjectsInRadius[0] ? "Player" : "-")} | "
            + string.Join(", ", UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Select(t => t.gameObject.name).Where(n => n.EndsWith("(Clone)") && !n.StartsWith("Health"))
                .GroupBy(n => n).Select(g => g.Count() + " " + g.Key));
    }
}
