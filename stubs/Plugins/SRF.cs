// Stand-in for the SRF UI library (SRF.UI). The scripts name the namespace in their usings but call
// nothing from it; the namespace needs one type to exist.
using UnityEngine;

namespace SRF.UI
{
	/// <summary>An SRF UI component. No member of it is called by the scripts.</summary>
	public class StyleComponent : MonoBehaviour
	{
	}
}
