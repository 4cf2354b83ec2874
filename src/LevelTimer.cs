/*
 * Counts the timer down each frame, shows whole seconds rounded up, and on falling below
 * timerWarning starts a flashing coroutine. At zero it clamps the timer and shows objectEndTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelTimer : MonoBehaviour
{
    public float timer = 60.0f;
    public float timerWarning = 15.0f;
    public GameObject objectEndTime;
    public Text textTimer;

    bool isAlerted = false;

    // Use this for initialization
    void Start ()
    {
        objectEndTime.SetActive (false);
    }

    // Update is called once per frame
    void Update ()
    {
        if (timer <= 0)
        {
            if (!objectEndTime.activeSelf)
                objectEndTime.SetActive (true);
            timer = 0;
        }
        else
        {
            timer -= Time.deltaTime;
            // CeilToInt rounds up, so for example 14.2 s remaining shows as "15".
            textTimer.text = Mathf.CeilToInt (timer).ToString ();

            // isAlerted makes the coroutine start only once; nothing stops it later, so the text
            // keeps flashing after time runs out.
            if (!isAlerted && timer < timerWarning) // start warning when timer is below warning value
            {
                isAlerted = true;
                StartCoroutine ("Alert");
            }
        }
    }

    IEnumerator Alert ()
    {
        yield return null;

        while (true)
        {
            textTimer.color = Color.white;
            // The flash toggles every 0.08 s of scaled time, giving a full white-black cycle of
            // 0.16 s.
            yield return new WaitForSeconds (0.08f);
            textTimer.color = Color.black;
            yield return new WaitForSeconds (0.08f);
        }
    }
}
