using UnityEngine;

/// <summary>
/// Marks the llama, so MaterialDrainValue gives it the llama's fixed energy instead of one worked
/// out from its size.
/// </summary>
public class Llama : MonoBehaviour
{
}
