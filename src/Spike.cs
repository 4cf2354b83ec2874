/*
 * A hazard that slides along its local down axis while it is farther than moveThreshold from its
 * parent's origin, and damages any living player vehicle entering its trigger, spawning a particle
 * effect each time.
 */
using UnityEngine;

public class Spike : MonoBehaviour
{
    public GameObject objectParticleDetonate;

    public float moveSpeed = 0.5f;
    public float moveThreshold = 3.0f;

    // Update is called once per frame
    private void Update ()
    {
        // localPosition.magnitude is the distance from the parent's origin, so movement stops once
        // that distance is at or below moveThreshold.
        if (transform.localPosition.magnitude > moveThreshold)
            transform.Translate (Vector3.down * Time.deltaTime * moveSpeed);
    }

    private void OnTriggerEnter2D (Collider2D col)
    {
        if (col.gameObject.tag == "player")
        {
            PlayerVehicle pv = col.gameObject.GetComponent<PlayerVehicle> ();
            // The hit-point check stops damage once a vehicle is dead; the spike itself stays, so
            // each new contact hurts a living vehicle again.
            if (pv != null && pv.hitpointsCurrent > 0)
            {
                pv.TakeDamage ();

                GameObject go = Instantiate (objectParticleDetonate);
                go.transform.position = transform.position;
            }
        }
    }
}
