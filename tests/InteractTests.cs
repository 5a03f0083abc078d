/*
 * Tests the Interactor. Pressing west opens the door only when the door is in range and both the
 * player's and the door's Interactor allow it. Emit's collider query leaves out the emitter's own
 * collider, the layers in its mask and, when asked, trigger colliders. LateUpdateMe clears tracked
 * objects that are out of range. LayerManager.CreateLayers fills free user layers from a list of
 * names and writes console warnings for empty names and for a full layer table.
 */
using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

public class InteractTests
{
    [Fact]
    public void WestReachesTheDoorInRangeWhenBothCanInteractAndEmitSkipsItselfAndIgnoredLayers()
    {
        Game.Start();
        Interactor door = Game.Door.GetComponent<Interactor>(), own = Game.Player.GetComponent<Interactor>();
        int opened = 0;
        door.OnInteract += () => opened++;
        // The first pass disables nothing and opens the door once. Disabling either the door's or
        // the player's Interactor then keeps the count at 1.
        foreach ((Interactor off, int count) in new[] { (null, 1), (door, 1), (own, 1) })
        {
            if (off) { off.CanInteract = false; }
            Game.Run("buttonWest 1");
            Game.Run("buttonWest 0");
            Assert.Equal(count, opened);
            if (off) { off.CanInteract = true; }
        }

        Collider collider = Game.Door.GetComponent<Collider>();
        // With mask 0, the door is the only non-null collider found. When the door is on layer 9,
        // mask 1 << 9 leaves it out, and Ignore leaves it out once it is a trigger.
        own.Emit(out Collider[] cols, 0, QueryTriggerInteraction.UseGlobal);
        Assert.Equal(new[] { collider }, cols.Where(c => c));
        Game.Door.layer = 9;
        own.Emit(out cols, 1 << 9, QueryTriggerInteraction.UseGlobal);
        Assert.DoesNotContain(collider, cols);
        Game.Door.layer = 0;
        collider.isTrigger = true;
        own.Emit(out cols, 0, QueryTriggerInteraction.Ignore);
        Assert.DoesNotContain(collider, cols);
        // Moved 2 units away, the door is out of range and west no longer reaches it.
        Game.Door.transform.position = new Vector3(2f, 0f, 0f);
        Game.Run("buttonWest 1");
        Assert.Equal(1, opened);
    }

    [Fact]
    public void LateUpdateMeDropsObjectsBeyondTheRadius()
    {
        Game.Start();
        Interactor door = Game.Door.GetComponent<Interactor>();
        // The slots are filled by hand. After an empty Game.Run the player stays in the list and
        // the enemy slot is cleared.
        door.ObjectsInRadius[0] = Game.Player;
        door.ObjectsInRadius[1] = Game.Enemy;
        Game.Run("");
        Assert.Same(Game.Player, door.ObjectsInRadius[0]);
        Assert.Null(door.ObjectsInRadius[1]);
    }

    [Fact]
    public void CreateLayersAddsMissingLayersKeepsExistingOnesAndWarns()
    {
        SerializedObject tagManager = new SerializedObject(AssetDatabase.LoadAllAssetsAtPath("ProjectSettings/TagManager.asset")[0]);
        // User layers 8 to 31 are blanked in the project TagManager, except 31, which is set to
        // Enemy, so the test starts from known layers.
        for (int i = 8; i < 32; i++)
        {
            tagManager.FindProperty("layers").GetArrayElementAtIndex(i).stringValue = i == 31 ? "Enemy" : "";
        }
        tagManager.ApplyModifiedProperties();
        // Console output is captured so the manager's warnings can be checked.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        LayerManager manager = Game.Set(new GameObject("Layer Manager").AddComponent<LayerManager>(), "layerNames", new[] { "Player", "", "Enemy", "Debris" });
        manager.CreateLayers();
        // Player and Debris take free slots 8 and 9. The empty name is skipped with a warning, and
        // Enemy already exists at 31, so it is not added again.
        Assert.Equal(new[] { "Player", "Debris", "" }, Enumerable.Range(8, 3).Select(LayerMask.LayerToName));
        Assert.Equal("Enemy", LayerMask.LayerToName(31));
        Assert.Contains("Layer name cannot be empty.", output.ToString());

        // These are 22 names, Layer 10 to Layer 31. Slots 10 to 30 fill in order, which leaves no
        // slot for Layer 31 because 31 holds Enemy.
        Game.Set(manager, "layerNames", Enumerable.Range(10, 22).Select(i => "Layer " + i).ToArray());
        manager.CreateLayers();
        Console.SetOut(console);
        Assert.Equal("Layer 30", LayerMask.LayerToName(30));
        Assert.Contains("No empty layer left for Layer 31.", output.ToString());
    }
}
