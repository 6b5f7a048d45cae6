/*
 * Checks the time-text and colour helpers on fixed inputs. Both chest-timer formatters must give
 * the same text, and a leading day field appears from 86400 seconds on.
 */
using Xunit;

public class RulesTests
{
    [Theory]
    [InlineData(59, "00:00:59")]
    [InlineData(3661, "01:01:01")]
    [InlineData(86400, "01:00:00:00")]
    [InlineData(90061, "01:01:01:01")]
    public void ChestTimerTextShowsDaysFromOneDayOn(int seconds, string text)
    {
        Assert.Equal(text, UnixTimeStamp.SecondToStringDate(seconds));
        Assert.Equal(text, UnixTimeStamp.SecondToStringDateNormal(seconds));
    }

    [Fact]
    public void MatchTimeAndTheKeptColourReadTheirLastField()
    {
        // 125 seconds is 2 minutes 5 seconds, so match time shows just minutes and seconds.
        Assert.Equal("02:05", UnixTimeStamp.MatchTimeFormat(125));
        Assert.Equal(UnityEngine.Color.red, ColorParse.Parse("RGBA(1, 0, 0, 1)"));
    }
}
