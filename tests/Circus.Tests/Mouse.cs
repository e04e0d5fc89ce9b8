using UnityEngine;

/// <summary>
/// The mouse as the device reports it to the engine (Input), one frame a step: the game reads it
/// in its InputManager.
/// </summary>
public static class Mouse
{
	public static void Click(Vector3 position)
	{
		Press(position, 0);
		Release(0);
	}

	public static void Press(Vector3 position, int button)
	{
		Input.mousePosition = position;
		Input.HeldMouseButtons.Add(button);
		Input.MouseButtonsDown.Add(button);
		Engine.Step();
	}

	/// <summary>Moves the held mouse to the position in the given number of frames.</summary>
	public static void Drag(Vector3 to, int frames)
	{
		Vector3 from = Input.mousePosition;
		for (int i = 1; i <= frames; i++)
		{
			Input.mousePosition = Vector3.Lerp(from, to, (float)i / frames);
			Engine.Step();
		}
	}

	public static void Release(int button)
	{
		Input.HeldMouseButtons.Remove(button);
		Input.MouseButtonsUp.Add(button);
		Engine.Step();
	}

	/// <summary>The wheel turned by one notch a frame; positive turns it away from the user.</summary>
	public static void Scroll(float notch, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Input.Axes["Mouse ScrollWheel"] = notch;
			Engine.Step();
		}
	}
}
