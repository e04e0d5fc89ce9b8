/*
 * A drag-and-drop item carrying an event that GUIDropArea runs when it is dropped there.
 */
using UnityEngine;

public class GUIDragDropButton : UIDragDropItem
{
	public EventDelegate DropEvent;
}
