/*
 * A projectile that moves along its local up axis each frame. Hitting any object not tagged
 * "player" detonates it. Hitting a player either deals damage and detonates or, when the shield is
 * up and the two headings are close, turns the rocket around.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    public float moveSpeed;
    public GameObject objectParticleDetonate;
    public AudioSource audioSourceEffect;
    public AudioClip clipDeflect;

    private void OnCollisionEnter2D (Collision2D col)
    {
        if (col.gameObject.tag == "player")
        {
            PlayerVehicle pv = col.gameObject.GetComponent<PlayerVehicle> ();
            // An object tagged "player" that has no PlayerVehicle causes nothing, and the rocket
            // flies on.
            if (pv != null)
            {
                // For rotations only about z, |dot| equals |cos(angle difference / 2)|: equal
                // headings give 1, opposite headings give 0, and 0.5 marks a 120-degree
                // difference.
                float rotationDot = Mathf.Abs (Quaternion.Dot (transform.rotation, pv.transform.rotation));

                // With the shield at exactly 0, or rotationDot exactly 0.5, neither branch runs and
                // the rocket is left unchanged.
                if (pv.shieldDurationCurrent < 0 || pv.shieldDurationCurrent > 0 && rotationDot < 0.5f)
                {
                    Debug.Log (rotationDot);
                    pv.TakeDamage ();
                    Detonate ();
                }
                else if (pv.shieldDurationCurrent > 0 && rotationDot > 0.5f)
                {
                    // Update moves the rocket along its local up axis, so a 180-degree turn sends
                    // it back the way it came.
                    transform.Rotate (Vector3.forward * 180);
                    audioSourceEffect.PlayOneShot (clipDeflect);
                }
            }
        }
        else
        {
            Detonate ();
        }
    }

    public void Detonate ()
    {
        // The particle effect is placed where the rocket was before the rocket object is
        // destroyed.
        GameObject go = Instantiate (objectParticleDetonate);
        go.transform.position = transform.position;

        Destroy (gameObject);
    }

    // Update is called once per frame
    void Update ()
    {
        // move the bullet forward
        transform.Translate (Vector3.up * moveSpeed * Time.deltaTime);            
    }
}
