using UnityEngine;

/// <summary>
/// Kept on the persistent manager object by SingletonManager; it has no members.
/// </summary>
public class FirebaseManager : MonoBehaviour
{
}
