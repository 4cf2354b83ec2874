// A stand-in for the Unity engine: UI images and texts, only the members the game's scripts call.
namespace UnityEngine.UI;

public class Image : Component
{
    public Color color = Color.white;
    public float fillAmount = 1;
    public Sprite sprite;
}

public class Text : Component
{
    public string text = "";
    public Color color = Color.black;
}
