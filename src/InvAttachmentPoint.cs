using UnityEngine;

/// <summary>
/// Script used with Bootcamp Example 11/12, attached to 3D geometry in order to create attachment points.
/// Attaching the object to this point will spawn a copy of the item's prefab as its child and rotate it accordingly.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Instantiate the specified item's prefab and attach it to this game object.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// Attaching the same prefab again returns the existing child without respawning it.
		// Passing null removes the current child.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;

			// Clear the previous child object
			if (mChild != null) Destroy(mChild);

			// Instantiate the item's visual game object
			if (mPrefab != null)
			{
				Transform t = transform;

				// The copy is spawned at the point's pose, then parented. Its local transform is
				// then reset, so it sits exactly on the point and its scale is forced to one.
				mChild = Instantiate(mPrefab, t.position, t.rotation) as GameObject;
				Transform c = mChild.transform;

				// Make sure the scale is right
				c.parent = t;
				c.localPosition = Vector3.zero;
				c.localRotation = Quaternion.identity;
				c.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
