/*
 * Pushes the Luminance color to the global shader property _Luminance in Awake and again from an
 * editor context-menu entry.
 */
using UnityEngine;

public class LightManager : MonoBehaviour
{
    public Color Luminance;

    void Awake()
    {
        Shader.SetGlobalColor("_Luminance", Luminance);
    }

    [ContextMenu("ApplyCholor")]
    public void ApplyCholor()
    {
        Shader.SetGlobalColor("_Luminance", Luminance);
    }
}
