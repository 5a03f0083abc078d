using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class LayerManager : MonoBehaviour
{
    [SerializeField] private string[] layerNames = new string[]
    {
        "Player", "Bounce", "Damage", "Pickup", "Interact", "Projectile", "Debris", "Enemy", "Collectible"
    };

    public void CreateLayers()
    {
        if (layerNames == null || layerNames.Length == 0)
        {
            Debug.LogWarning("No layer names provided.");
            return;
        }

        foreach (string layerName in layerNames)
        {
            if (!string.IsNullOrEmpty(layerName))
            {
                CreateLayerIfNotExists(layerName);
            }
            else
            {
                Debug.LogWarning("Layer name cannot be empty.");
            }
        }
    }

    /// <summary>
    /// Puts a missing layer into the first empty user layer (8 to 31) of the TagManager.
    /// </summary>
    public static void CreateLayerIfNotExists(string layerName)
    {
        // Check if the layer already exists
        if (IsLayerExists(layerName)) { return; }

#if UNITY_EDITOR
        SerializedObject tagManager = new SerializedObject(AssetDatabase.LoadAllAssetsAtPath("ProjectSettings/TagManager.asset")[0]);
        SerializedProperty layers = tagManager.FindProperty("layers");

        for (int i = 8; i < 32; i++)
        {
            SerializedProperty layer = layers.GetArrayElementAtIndex(i);

            if (string.IsNullOrEmpty(layer.stringValue))
            {
                layer.stringValue = layerName;
                tagManager.ApplyModifiedProperties();
                return;
            }
        }

        Debug.LogWarning("No empty layer left for " + layerName + ".");
#endif
    }

    // Check if a layer with the given name exists
    private static bool IsLayerExists(string layerName)
    {
        for (int i = 0; i < 32; i++) // Unity supports up to 32 layers
        {
            string name = LayerMask.LayerToName(i);
            
            if (name == layerName)
            {
                return true;
            }
        }

        return false;
    }
}
