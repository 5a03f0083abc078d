using UnityEngine;

/// <summary>
/// Holds the loot a character leaves behind; Health asks it to drop.
/// </summary>
public class LootBox : MonoBehaviour
{
    [SerializeField] private bool _canDropLoot = true;
    [SerializeField] private GameObject _lootPrefab;

    public bool CanDropLoot { get => _canDropLoot; }

    public void DropLoot()
    {
        ObjectPooler.Singleton.SpawnFromPool(_lootPrefab.name, transform.position, Quaternion.identity);
    }
}
