/*
 * Applies the serialized render queue index to this renderer's material.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour
{
    [SerializeField]
    private int index;

    public void Awake()
    {
        // Reading material gives this renderer its own material instance, so the shared material
        // stays unchanged.
        base.GetComponent<Renderer>().material.renderQueue = this.index;
    }
}
