// Stand-in for I2 Localization (I2.Loc). The scripts name the namespace in their usings but call
// nothing from it; the namespace needs one type to exist.
namespace I2.Loc
{
	/// <summary>I2's entry point. No member of it is called by the scripts.</summary>
	public static class LocalizationManager
	{
	}
}
