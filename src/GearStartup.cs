/*
 * At Start, gives the eight function numbers 0 to 7 to eight distinct, randomly picked gear paths
 * and shows the matching sprite on each picked path that has an icon image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GearStartup : MonoBehaviour
{
    public Sprite[] spriteGearFunction;
    public List<GearPath> listPathWithRandomizedFunctions;

    // Use this for initialization
    private void Start ()
    {
        // Each picked path is removed from the list so no path gets two functions; the list
        // therefore needs at least eight entries, and spriteGearFunction needs at least eight
        // sprites.
        for (int i = 0; i < 8; i++) // assign a gear path to all function integers [0 -> 7]
        {
            int randomIndex = Random.Range (0, listPathWithRandomizedFunctions.Count);
            listPathWithRandomizedFunctions[randomIndex].intFunction = i;
            if (listPathWithRandomizedFunctions[randomIndex].imageFunctionIcon != null)
            {
                listPathWithRandomizedFunctions[randomIndex].imageFunctionIcon.sprite = spriteGearFunction[i];
            }
            listPathWithRandomizedFunctions.RemoveAt (randomIndex); // remove from list
        }
    }
}
