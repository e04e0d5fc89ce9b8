/// <summary>
/// Adds no members or behavior to UIObjectInfoDisplay.
/// </summary>
public class UICharacterCooldownDisplay : UIObjectInfoDisplay
{
}
