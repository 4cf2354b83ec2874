/*
 * Title menu handlers for UI events: load a named scene or quit after a click sound, toggle an
 * object's active state, or play an extra sound with a shake animation. Start clears both static
 * victory counts, so each return to the title begins a fresh tally.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour
{
    public Animator easterEggShake;
    public AudioSource audioSourceEffect;
    public AudioClip clipButtonPress, clipEasterEgg;

    private void Start ()
    {
        ResultMultiplayer.playerVictories1 = 0;
        ResultMultiplayer.playerVictories2 = 0;
    }

    public void GoToScene (string name)
    {
        audioSourceEffect.PlayOneShot (clipButtonPress);
        SceneManager.LoadScene (name);
    }

    public void ExitGame ()
    {
        audioSourceEffect.PlayOneShot (clipButtonPress);
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit ();
    }

    public void ToggleObjectActivity (GameObject x)
    {
        // Each call flips the object's own active flag, so two calls restore it.
        x.SetActive (!x.activeSelf);
    }

    public void EasterEgg ()
    {
        audioSourceEffect.PlayOneShot (clipEasterEgg);
        easterEggShake.Play ("shake");
    }
}
