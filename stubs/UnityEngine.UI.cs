// Stand-in for Unity's UI module: plain components that hold what the game shows; nothing is drawn.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
}

public class Image : Behaviour
{
    public Color color = Color.white;
}

public class Button : Behaviour
{
}
