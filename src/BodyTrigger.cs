using UnityEngine;

/// <summary>
/// The rider, on the bike: reaching the finish ends the run, and hitting the ground is a crash.
/// </summary>
public class BodyTrigger : MonoBehaviour
{
    public static bool finish = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Finish")
        {
            finish = true;
            Motorcycle_Controller.isControllable = false;
        }
        else if (other.tag == "Ground" && !finish)
        {
            Motorcycle_Controller.crash = true;
        }
    }
}
