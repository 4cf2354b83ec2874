using UnityEngine;

public class Spinner : MonoBehaviour
{
    public float spinRate = 120;

    // Update is called once per frame
    private void Update ()
    {
        // spinRate is in degrees per second about z; a negative value spins the other way.
        transform.Rotate (Vector3.forward * spinRate * Time.deltaTime);
    }
}
