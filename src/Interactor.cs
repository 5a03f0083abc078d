/*
 * Finds and holds nearby objects for interaction: Emit collects colliders inside _radius, Receive
 * raises OnInteract while interaction is allowed, and LateUpdateMe, driven from outside each
 * frame, drops ObjectsInRadius entries that have moved beyond _radius. That 100-slot array is
 * recreated empty in OnEnable and filled through its property.
 */
using UnityEngine;

[RequireComponent(typeof(Activator))]
public class Interactor : MonoBehaviour
{
    private Activator _activator;
    [SerializeField] private bool _canInteract = true;
    [SerializeField] private float _radius = 1.2f;
    private bool _hasFinishedInteracting;
    private bool _isInteracting;

    public bool CanInteract { get => _canInteract; set => _canInteract = value; }
    public bool HasFinishedInteracting { get => _hasFinishedInteracting; set => _hasFinishedInteracting = value; }
    public bool IsInteracting { get => _isInteracting; set => _isInteracting = value; }
    public float Radius { get => _radius; set => _radius = value; }

    System.Action _onInteract;
    GameObject[] _objectsInRadius;
    public System.Action OnInteract { get => _onInteract; set => _onInteract = value; }
    public GameObject[] ObjectsInRadius { get => _objectsInRadius; set => _objectsInRadius = value; }

    public void OnEnable()
    {
        _objectsInRadius = new GameObject[100];
    }

    public void LateUpdateMe()
    {
        for (int i = 0; i < _objectsInRadius.Length; i++)
        {
            // Empty slots are skipped, and cleared slots are left in place, so the array is never
            // compacted.
            if (!_objectsInRadius[i]) { continue; }

            if (Vector3.Distance(_objectsInRadius[i].transform.position, transform.position) > _radius)
            {
                _objectsInRadius[i] = null;
                continue;
            }
        }
    }

    public void Emit(out Collider[] cols, LayerMask ignoreLayer, QueryTriggerInteraction checkTrigger)
    {
        Collider[] hitColliders;
        // At most 10 colliders are gathered; further overlaps are not returned.
        hitColliders = new Collider[10];

        // The mask is inverted, so the sphere tests every layer except those in ignoreLayer.
        var numCollidersFound = Physics.OverlapSphereNonAlloc(transform.position, _radius, hitColliders, ~ignoreLayer, checkTrigger);

        // Sized before the _canInteract check, so when interaction is off the caller receives that
        // many null entries.
        cols = new Collider[numCollidersFound];

        if (!_canInteract) { return; }
        if (numCollidersFound < 1) { return; }

        for (int g = 0; g < numCollidersFound; g++)
        {
            Collider col = hitColliders[g];

            // Skipping this object's own collider leaves a null slot, so indexes still line up
            // with the overlap results.
            if (col.gameObject == this.gameObject) { continue; }

            cols[g] = col.gameObject.GetComponent<Collider>();
        }
    }

    public void Receive(GameObject source)
    {
        if (!_canInteract) { return; }

        _onInteract?.Invoke();
    }

    public void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, _radius);
    }
}
