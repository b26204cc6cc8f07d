using UnityEngine;

/// <summary>
/// The bike, on the root of the bike prefab beside its Rigidbody2D. The static fields are the run's
/// state that GameMenu and BodyTrigger share.
/// </summary>
public class Motorcycle_Controller : MonoBehaviour
{
    public static bool isControllable = true;
    public static bool crash = false;
    public static bool crashed = false;
    public static int score = 0;

    public float power = 20;
    public float torque = 300;

    private Rigidbody2D body;
    private bool throttle;
    private bool brake;
    private bool left;
    private bool right;
    private bool tilt;
    private float lastFlip;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        // InputControl 1 is the tilt mode, where GameMenu shows the GameMenuAccel panel.
        tilt = PlayerPrefs.GetInt("InputControl", 0) == 1;
        isControllable = true;
    }

    void FixedUpdate()
    {
        if (!isControllable)
            return;
        if (throttle)
            body.AddForce(new Vector2(power, 0));
        if (brake)
            body.velocity = new Vector2(0, 0);

        // Leaning back turns the bike counterclockwise, leaning forward clockwise.
        float lean = tilt ? -Input.acceleration.x : (left ? 1 : 0) - (right ? 1 : 0);
        body.AddTorque(lean * torque);

        // Each full turn of the body, either way, is a flip.
        if (System.Math.Abs(body.rotation - lastFlip) >= 360)
        {
            lastFlip += System.Math.Sign(body.rotation - lastFlip) * 360;
            score += 100;
        }
    }

    void LateUpdate()
    {
        // This runs after GameMenu.Update has seen the crash once and started the respawn.
        if (crash && !crashed)
        {
            crashed = true;
            isControllable = false;
        }
    }

    public void ButtonThrottle(bool throttleTemp)
    {
        throttle = throttleTemp;
    }

    public void ButtonBrake(bool brakeTemp)
    {
        brake = brakeTemp;
    }

    public void ButtonLeft(bool leftTemp)
    {
        left = leftTemp;
    }

    public void ButtonRight(bool rightTemp)
    {
        right = rightTemp;
    }
}
