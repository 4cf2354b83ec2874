/*
 * At Start, deactivates every object in groupLevel and then activates one chosen at random, so
 * exactly one layout is visible per scene load.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelRandomizer : MonoBehaviour
{
    public List<GameObject> groupLevel;

    void Start ()
    {
        foreach (GameObject obj in groupLevel)
        {
            obj.SetActive (false);
        }

        int r = Random.Range (0, groupLevel.Count);

        groupLevel[r].SetActive (true);
    }
}
