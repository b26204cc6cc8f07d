using UnityEngine;

/// <summary>
/// On each checkpoint: the last one the bike passed is where GameMenu respawns it.
/// </summary>
public class Checkpoint : MonoBehaviour
{
    public static Transform lastPoint;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
            lastPoint = transform;
    }
}
