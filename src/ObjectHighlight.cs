using UnityEngine;

/// <summary>
/// Shown over an interactive element while the player looks at it and can use it.
/// </summary>
public class ObjectHighlight : MonoBehaviour
{
    Renderer Renderer { get; set; }


    void Awake()
    {
        Renderer = GetComponent<Renderer>();
    }


    public void Highlight()
    {
        Renderer.enabled = true;
    }


    public void UnHighlight()
    {
        Renderer.enabled = false;
    }
}
