/*
 * A vehicle driven by per-frame commands. Turn methods rotate at once, while move methods set a
 * one-frame request that LateUpdate turns into speed and then clears. Rocket and shield methods
 * act only when their cooldown timers have fallen below zero. Update counts those timers down and
 * refreshes the hit-point gauge, and LateUpdate applies speed, engine sound and shield visibility.
 * Once hitpointsCurrent reaches zero every command returns early, so a dead vehicle only coasts to
 * a stop.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerVehicle : MonoBehaviour
{
    public GameObject objectRocketPrefab;

    public Image imageHitpointGauge;
    Color colorImageHitpointGaugeInitial;

    public GameObject objectShield;

    public AudioSource audioSourceEngineLoop;
    public AudioSource audioSourceEffect;
    public AudioClip clipShoot, clipItem;

    public int hitpointsMaximum = 5;
    /// <summary>
    /// Filled from hitpointsMaximum in Awake; Rocket, Spike and ResultMultiplayer read it to judge
    /// hits and death.
    /// </summary>
    [HideInInspector] public int hitpointsCurrent = 0;

    public float turnRate = 60.0f;
    public float accelerationRate = 6.0f;
    public float decelerationRate = 10.0f;

    public float maxSpeed = 2.5f;

    public float rocketCooldown = 2.0f;
    /// <summary>
    /// Starts at 0 and drops below zero on the first Update, so the first rocket is available right
    /// away.
    /// </summary>
    float rocketCooldownCurrent = 0;

    public float shieldCooldown = 5.0f;
    float shieldCooldownCurrent = 0;
    public float shieldDuration = 1.0f;
    /// <summary>
    /// Rocket reads this value: it is positive while the shield is up and keeps falling below zero
    /// after the shield ends.
    /// </summary>
    [HideInInspector] public float shieldDurationCurrent = 0;

    int currentMove = 0;
    float currentSpeed = 0;

    public void TurnLeft ()
    {
        if (hitpointsCurrent <= 0)
            return;
        // Rotation is about z, so a positive angle turns counterclockwise in a 2D view; at 60
        // degrees per second and 60 fps that is about 1 degree per frame.
        transform.Rotate (Vector3.forward * turnRate * Time.deltaTime);
    }

    public void TurnRight ()
    {
        if (hitpointsCurrent <= 0)
            return;
        transform.Rotate (Vector3.forward * turnRate * Time.deltaTime * -1);
    }

    public void MoveSlow ()
    {
        if (hitpointsCurrent <= 0)
            return;
        // The request lasts one frame, because LateUpdate reads it and then resets it; the caller
        // must repeat it each frame to keep accelerating.
        currentMove = 1;
    }

    public void MoveFast ()
    {
        if (hitpointsCurrent <= 0)
            return;
        currentMove = 2;
    }

    public void RevSlow ()
    {
        if (hitpointsCurrent <= 0)
            return;
        currentMove = -1;
    }

    public void RevFast ()
    {
        if (hitpointsCurrent <= 0)
            return;
        currentMove = -2;
    }

    public void ShootRocket ()
    {
        if (hitpointsCurrent <= 0)
            return;
        if (rocketCooldownCurrent < 0)
        {
            rocketCooldownCurrent = rocketCooldown;
            audioSourceEffect.PlayOneShot (clipShoot);
            GameObject go = Instantiate (objectRocketPrefab);
            // The rocket spawns 0.7 units ahead along the vehicle's up axis, its direction of
            // travel, and faces the same way.
            go.transform.position = transform.position + transform.up * 0.7f;
            go.transform.rotation = transform.rotation;
        }
    }

    public void EnableShield ()
    {
        if (hitpointsCurrent <= 0)
            return;
        if (shieldCooldownCurrent < 0)
        {
            shieldCooldownCurrent = shieldCooldown;
            // Cooldown and duration start together, so with the defaults the shield is up for 1 s
            // out of each 5 s cycle at most.
            shieldDurationCurrent = shieldDuration;
        }
    }

    public void TakeDamage ()
    {
        hitpointsCurrent--;
        // Inverting the gauge colour gives a hit flash; Update fades it back to the stored initial
        // colour.
        imageHitpointGauge.color = new Color (1.0f - imageHitpointGauge.color.r, 1.0f - imageHitpointGauge.color.g, 1.0f - imageHitpointGauge.color.b);

        // `== 0` darkens the sprites only on the hit that reaches zero; later Rocket hits push hit
        // points negative without darkening again.
        if (hitpointsCurrent == 0)
        {
            foreach (SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer> ())
            {
                Color colorTemp = renderer.color;
                colorTemp.r *= 0.2f;
                colorTemp.g *= 0.2f;
                colorTemp.b *= 0.2f;
                renderer.color = colorTemp;
            }
        }
    }

    // Use this for initialization
    void Awake ()
    {
        hitpointsCurrent = hitpointsMaximum;
        // Stored so that Update can fade the gauge back to this colour after each damage flash.
        colorImageHitpointGaugeInitial = imageHitpointGauge.color;
    }

    // Update is called once per frame
    void Update ()
    {
        rocketCooldownCurrent -= Time.deltaTime;
        shieldCooldownCurrent -= Time.deltaTime;
        shieldDurationCurrent -= Time.deltaTime;

        if (imageHitpointGauge != null)
        {
            // Multiplying by 1f forces float division, so 3 of 5 gives 0.6 instead of integer 0.
            imageHitpointGauge.fillAmount = 1f * hitpointsCurrent / hitpointsMaximum;
            imageHitpointGauge.color = Color.Lerp (imageHitpointGauge.color, colorImageHitpointGaugeInitial, Time.deltaTime * 8);
        }
    }

    void LateUpdate ()
    {
        // LateUpdate runs after every Update, so it sees the commands GearMain issued this frame.
        switch (currentMove)
        {
            case 2: // FAST
                // Speed is checked before it is raised, so it can overshoot the cap by one step; a
                // slower request never lowers speed, so at 2.5 a MoveSlow leaves it at 2.5.
                if (currentSpeed < maxSpeed)
                    currentSpeed += Time.deltaTime * accelerationRate;
                break;
            case 1: // SLOW
                if (currentSpeed < maxSpeed / 2)
                    currentSpeed += Time.deltaTime * accelerationRate / 2;
                break;
            case -1: // REV SLOW
                if (currentSpeed > -maxSpeed / 2)
                    currentSpeed -= Time.deltaTime * accelerationRate / 2;
                break;
            case -2: // REV FAST
                if (currentSpeed > -maxSpeed)
                    currentSpeed -= Time.deltaTime * accelerationRate;
                break;
            default:
                // Decelerates toward zero at decelerationRate per second and snaps to 0 within one
                // step, so speed does not swing back and forth around zero.
                if (currentSpeed > decelerationRate * Time.deltaTime)
                {
                    currentSpeed -= decelerationRate * Time.deltaTime;
                }
                else if (currentSpeed < -decelerationRate * Time.deltaTime)
                {
                    currentSpeed += decelerationRate * Time.deltaTime;
                }
                else
                {
                    currentSpeed = 0;
                }

                break;
        }

        // The engine loop plays only while a move command arrived this frame; turning alone stops
        // it.
        if (currentMove != 0 && !audioSourceEngineLoop.isPlaying)
        {
            audioSourceEngineLoop.Play ();
        }
        else if (currentMove == 0 && audioSourceEngineLoop.isPlaying)
        {
            audioSourceEngineLoop.Stop ();
        }

        // A shield duration of exactly 0 leaves the shield as it is.
        if (objectShield.activeSelf && shieldDurationCurrent < 0)
        {
            objectShield.SetActive (false);
        }
        else if (!objectShield.activeSelf && shieldDurationCurrent > 0)
        {
            objectShield.SetActive (true);
        }

        // Translate moves in local space along up, the same axis rockets spawn on.
        transform.Translate (Vector3.up * currentSpeed * Time.deltaTime);

        currentMove = 0;
    }
}
