using Xunit;

public class TimeAddonTests
{
	/// <summary>
	/// Negative seconds give "00"; 3725 seconds are 1 hour, 2 minutes and 5 seconds.
	/// </summary>
	[Theory]
	[InlineData(-5, TimeAddon.TimeFormatOptions.Automatic, false, "00")]
	[InlineData(3725, TimeAddon.TimeFormatOptions.Automatic, false, "01:02:05")]
	[InlineData(3725, TimeAddon.TimeFormatOptions.Automatic, true, "01h:02m:05s")]
	[InlineData(3725, TimeAddon.TimeFormatOptions.AutomaticSingleDigits, false, "1:2:5")]
	public void SecondsBecomeTheFormatTheOptionAsksFor(int seconds, TimeAddon.TimeFormatOptions option, bool tokens, string expected)
	{
		Assert.Equal(expected, TimeAddon.ConvertSecondsToTimeString(seconds, option, tokens));
	}
}
