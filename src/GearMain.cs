/*
 * Moves a cursor over a grid of GearPath nodes for one of two players, and while the action key is
 * held it drives the linked PlayerVehicle with the function of the node under the cursor. Each
 * frame it reads the direction keys (WASD for player 0, arrows for player 1). It follows the
 * matching neighbour link if one is set, or otherwise jolts its own position. It then eases toward
 * the current node. Holding Escape for more than two seconds loads the title scene, and
 * pathCurrent must be assigned before the first Update.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GearMain : MonoBehaviour
{
    public PlayerVehicle playerVehicle;
    public GearPath pathCurrent;
    public int intPlayerNumber = 0;

    float floatEscapeHeld = 0;

    // Update is called once per frame
    private void Update ()
    {
        // `&&` binds tighter than `||`, so each test reads (W and player 0) or (Up and player 1);
        // any other player number matches no key at all.
        if (Input.GetKeyDown (KeyCode.W) && intPlayerNumber == 0 || Input.GetKeyDown (KeyCode.UpArrow) && intPlayerNumber == 1) // UP
        {
            if (pathCurrent.pathU != null)
            {
                pathCurrent = pathCurrent.pathU;
                GearMoveAct ();
            }
            else
            {
                GearMoveError ();
            }
        }

        if (Input.GetKeyDown (KeyCode.S) && intPlayerNumber == 0 || Input.GetKeyDown (KeyCode.DownArrow) && intPlayerNumber == 1) // DOWN
        {
            if (pathCurrent.pathD != null)
            {
                pathCurrent = pathCurrent.pathD;
                GearMoveAct ();
            }
            else
            {
                GearMoveError ();
            }
        }

        if (Input.GetKeyDown (KeyCode.A) && intPlayerNumber == 0 || Input.GetKeyDown (KeyCode.LeftArrow) && intPlayerNumber == 1) // LEFT
        {
            if (pathCurrent.pathL != null)
            {
                pathCurrent = pathCurrent.pathL;
                GearMoveAct ();
            }
            else
            {
                GearMoveError ();
            }
        }

        if (Input.GetKeyDown (KeyCode.D) && intPlayerNumber == 0 || Input.GetKeyDown (KeyCode.RightArrow) && intPlayerNumber == 1) // RIGHT
        {
            if (pathCurrent.pathR != null)
            {
                pathCurrent = pathCurrent.pathR;
                GearMoveAct ();
            }
            else
            {
                GearMoveError ();
            }
        }

        // GetKey fires every frame the key is held, which PlayerVehicle needs: its turns scale by
        // deltaTime, and its move requests last one frame because LateUpdate clears currentMove.
        if (Input.GetKey (KeyCode.Space) && intPlayerNumber == 0 || (Input.GetKey (KeyCode.RightControl) || Input.GetKey (KeyCode.RightCommand)) && intPlayerNumber == 1)
        {
            switch (pathCurrent.intFunction)
            {
                case 0: // TURN LEFT
                    playerVehicle.TurnLeft ();
                    break;
                case 1: // TURN RIGHT
                    playerVehicle.TurnRight ();
                    break;
                case 2: // MOVE FORWARD SLOW
                    playerVehicle.MoveSlow ();
                    break;
                case 3: // MOVE FORWARD FAST
                    playerVehicle.MoveFast ();
                    break;
                case 4: // REVERSE SLOW
                    playerVehicle.RevSlow ();
                    break;
                case 5: // REVERSE FAST
                    playerVehicle.RevFast ();
                    break;
                case 6: // FIRE ROCKET
                    playerVehicle.ShootRocket ();
                    break;
                case 7: // ENABLE SHIELD
                    playerVehicle.EnableShield ();
                    break;
                // Nodes never given a function keep intFunction at -1 and land here; the jolt
                // happens only on a frame where some key is newly pressed, not on every held
                // frame.
                default:
                    if (Input.anyKeyDown)
                    {
                        GearMoveError ();
                    }

                    break;
            }
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            // The hold time builds only while Escape stays down; releasing resets it, so 1.5 s,
            // release, then 1.5 s again never reaches the 2 s limit.
            floatEscapeHeld += Time.deltaTime;
            if (floatEscapeHeld > 2.0f)
            {
                SceneManager.LoadScene("title");
            }
        }
        else
        {
            floatEscapeHeld = 0;
        }

        // Each frame the cursor covers the fraction deltaTime*16 of the remaining distance, about
        // 0.27 at 60 fps, so it settles smoothly and also drifts back after a GearMoveError jolt.
        transform.position = Vector3.Lerp (transform.position, pathCurrent.transform.position, Time.deltaTime * 16.0f);
    }

    void GearMoveAct ()
    {
    }

    void GearMoveError ()
    {
        // Random.Range with int arguments returns -20 to 19, so the cursor is pushed up to 20
        // units in x and y with z unchanged, and the Lerp in Update pulls it back.
        transform.position += new Vector3 (Random.Range (-20, 20), Random.Range (-20, 20));
    }
}
