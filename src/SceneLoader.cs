using UnityEngine;

/// <summary>
/// Main only declares a field of this type; nothing is loaded through it.
/// </summary>
public class SceneLoader : MonoBehaviour {
}
