/*
 * A drop target widget that runs the dropped object's GUIDragDropButton DropEvent.
 */
using UnityEngine;

public class GUIDropArea : UIWidget
{
    public void OnDrop(UnityEngine.GameObject obj)
    {
        // Null objects, objects without that component and buttons without an event are ignored.
        if (obj != null)
        {
            GUIDragDropButton guidragDropButton = obj.GetComponent<GUIDragDropButton>();
            if (guidragDropButton == null)
            {
                return;
            }
            if (guidragDropButton.DropEvent != null)
            {
                guidragDropButton.DropEvent.Execute();
            }
        }
    }
}
