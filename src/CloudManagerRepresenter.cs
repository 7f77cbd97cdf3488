using UnityEngine;

/// <summary>
/// The component CloudManager runs its coroutines on; Unity adds no bare MonoBehaviour.
/// </summary>
public class CloudManagerRepresenter : MonoBehaviour {
}
