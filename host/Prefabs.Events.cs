// Prefab assets of the events, as the game loads them with Resources.Load: the button an event gets
// in the offer grid of the player HUD (Events/EventButton) and each event's atlas
// (Events/EventAtlas_<event name>).
using System.Reflection;
using UnityEngine;

/// <summary>
/// The events' prefabs: the event button carries the GUISpecialOfferButton that opens the event's
/// page and counts its time down on its timer label; an event atlas is a UIAtlas named after the
/// event, which EventManager compares by name to know the atlas it holds.
/// </summary>
public static partial class Prefabs
{
	private static readonly bool EventsRegistered =
		Add("Events/EventButton", EventsButton)
		&& Add("Events/EventAtlas_", rest => rest.Length > 0 ? Prefab("EventAtlas_" + rest, typeof(UIAtlas)) : null);

	private static GameObject EventsButton(string rest)
	{
		if (rest.Length > 0)
		{
			return null;
		}
		GameObject button = new GameObject("EventButton");
		button.SetActive(false);
		button.AddComponent<UIButton>();
		GUISpecialOfferButton offerButton = button.AddComponent<GUISpecialOfferButton>();
		EventsField(offerButton, "buttonSprite", EventsChild(button, "Sprite").AddComponent<UISprite>());
		EventsField(offerButton, "labelTimer", EventsChild(button, "LabelTimer").AddComponent<UILabel>());
		Engine.MakeAsset(button);
		return button;
	}

	private static GameObject EventsChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	private static void EventsField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
