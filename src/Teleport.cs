using UnityEngine;

/// <summary>
/// On a teleport's entry: GameMenu.Update rebuilds the bike at the exit tagged TeleportOut.
/// </summary>
public class Teleport : MonoBehaviour
{
    public static bool isTeleport = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
            isTeleport = true;
    }
}
