// Stand-in for the SurfaceReflection water-reflection component: holds its enabled state and renders
// nothing.
using UnityEngine;

public class SurfaceReflection : MonoBehaviour
{
}
