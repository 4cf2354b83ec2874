/*
 * Watches the vehicles and, on the first frame one of them has no hit points, starts a coroutine
 * that slows time, decides a draw or a winner, bumps the static win counts and fades in the result
 * window. The counts are static, so they survive the scene reload in MatchRestart, and TitleScreen
 * resets them. arrayVehicle needs at least two entries, index 0 for player 1 and index 1 for
 * player 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultMultiplayer : MonoBehaviour
{
    public PlayerVehicle[] arrayVehicle;
    public Image imageResultWindow;
    public Text textResultHeader, textResultScore;
    public bool isGameEnd = false;

    public static int playerVictories1 = 0, playerVictories2 = 0;

    // Use this for initialization
    void Start ()
    {
        imageResultWindow.gameObject.SetActive (false);
    }

    // Update is called once per frame
    void Update ()
    {
        if (isGameEnd) // don't run loop if game is over
            return;

        foreach (PlayerVehicle pv in arrayVehicle) // if one vehicle's health is at zero, then game is over
        {
            if (pv.hitpointsCurrent <= 0)
            {
                StartCoroutine ("ShowResults");
                // Setting the flag stops Update from starting the coroutine a second time.
                isGameEnd = true;
                break;
            }
        }
    }

    IEnumerator ShowResults ()
    {
        Time.timeScale = 0.3f;

        // WaitForSeconds uses scaled time, so at scale 0.3 this wait lasts about 1 s of real time;
        // if the second vehicle also dies within it, the result is a draw.
        yield return new WaitForSeconds (0.3f);

        if (arrayVehicle[0].hitpointsCurrent <= 0 && arrayVehicle[1].hitpointsCurrent <= 0)
        {
            textResultHeader.text = "DRAW!";
        }
        else if (arrayVehicle[0].hitpointsCurrent <= 0)
        {
            textResultHeader.text = "PLAYER 2 WINS!";
            playerVictories2++;
        }
        else if (arrayVehicle[1].hitpointsCurrent <= 0)
        {
            textResultHeader.text = "PLAYER 1 WINS!";
            playerVictories1++;
        }

        textResultScore.text = playerVictories1.ToString () + " : " + playerVictories2.ToString ();

        // Time is still scaled by 0.3 here, so this wait lasts about 1.67 s of real time.
        yield return new WaitForSeconds (0.5f);

        Time.timeScale = 1;

        imageResultWindow.gameObject.SetActive (true);

        // unscaledDeltaTime ties the fade to real time, so alpha rises to 0.8 over about 0.8 s;
        // the final line sets exactly 0.8, because the loop stops just short of it.
        for (float i = 0; i < 0.8; i += Time.unscaledDeltaTime)
        {
            imageResultWindow.color = new Color (0.0f, 0.0f, 0.0f, i);

            yield return null;
        }

        imageResultWindow.color = new Color (0.0f, 0.0f, 0.0f, 0.8f);

        yield break;
    }

    public void MatchRestart ()
    {
        SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
    }

    public void MatchEnd ()
    {
        SceneManager.LoadScene ("title");
    }
}
