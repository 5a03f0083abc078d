using UnityEngine;

/// <summary>
/// Marks a character or object that takes part in play; Health and Interactor require it.
/// </summary>
public class Activator : MonoBehaviour
{
}
