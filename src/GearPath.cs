/*
 * A grid node with up to four neighbour links, a function number and an icon; at Start it fills in
 * each neighbour's empty reverse link without overwriting existing ones, so links need only be set
 * in one direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearPath : MonoBehaviour
{
    public GearPath pathU, pathD, pathL, pathR;
    public Image imageFunctionIcon;
    public int intFunction = -1;

    void Start ()
    {
        if (pathU != null && pathU.pathD == null)
            pathU.pathD = this;
        if (pathD != null && pathD.pathU == null)
            pathD.pathU = this;
        if (pathL != null && pathL.pathR == null)
            pathL.pathR = this;
        if (pathR != null && pathR.pathL == null)
            pathR.pathL = this;
    }
}
