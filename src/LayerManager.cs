using UnityEngine;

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
    /// Only looks the layer up; the result is discarded and nothing is created.
    /// </summary>
    public static void CreateLayerIfNotExists(string layerName)
    {
        // Check if the layer already exists
        IsLayerExists(layerName);
    }

    // Check if a layer with the given name exists
    private static bool IsLayerExists(string layerName)
    {
        // Checks indices 0 to 30; index 31 is never examined.
        for (int i = 0; i < 31; i++) // Unity supports up to 32 layers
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
