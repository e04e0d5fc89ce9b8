/// <summary>
/// Adds nothing to GUINews, so it behaves the same while being a separate type.
/// </summary>
public class GUINewsPatch : GUINews
{
}
