/*
 * Unit checks for the parsing and ordering rules of Version and for how ThrowIfRequestFailed
 * treats response status codes. The assembly attribute turns off parallel runs for all tests in
 * this assembly, since they share static launcher state, environment variables and one server
 * process.
 */
using System.Net;
using System.Net.Http;
using PCLauncher.Launcher;
using Version = PCLauncher.Launcher.Version;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PCLauncher.Tests;

public class RuleTests
{
    [Theory]
    [InlineData("1.2.3")]
    [InlineData("1.2.3\n")] // as SaveVersionToFile writes it
    public void Version_ParsesDottedText(string text)
    {
        // A trailing newline is accepted, and ToString gives back the three dotted parts.
        Assert.Equal("1.2.3", new Version(text).ToString());
    }

    [Theory]
    [InlineData("")]
    [InlineData("1.2")]
    [InlineData("1.x.3")]
    [InlineData("99999999999.0.0")]
    [InlineData(null)]
    public void Version_RejectsMalformedText(string? text)
    {
        // Empty text, two parts, a non-digit part, a part too large to hold and null must all end
        // in ArgumentException.
        Assert.Throws<ArgumentException>(() => new Version(text!));
    }

    [Fact]
    public void Version_OrdersAndComparesByItsParts()
    {
        var v = new Version("1.2.3");
        Assert.True(v == new Version("1.2.3"));
        Assert.Equal(new Version("1.2.3"), v);
        Assert.Equal(new Version("1.2.3").GetHashCode(), v.GetHashCode());
        // Parts compare as numbers, not text: 1.2.3 is below 1.10.0 because 2 < 10.
        Assert.True(v < new Version("1.10.0"));
        Assert.True(v > new Version("1.2.2"));
        Assert.False(v > new Version("2.0.0"));
        Assert.True(v != new Version("1.2.4"));
        Assert.Equal(0, v.CompareTo(new Version("1.2.3")));
        Assert.True(v.CompareTo(new Version("0.9.9")) > 0);
        Assert.True(v.CompareTo(new Version("1.3.0")) < 0);
        // Any version compares greater than null.
        Assert.True(v.CompareTo(null) > 0);
    }

    [Fact]
    public void ThrowIfRequestFailed_PassesSuccessAndThrowsOnFailure()
    {
        HttpClientUtilities.ThrowIfRequestFailed(new HttpResponseMessage(HttpStatusCode.OK), "test");
        Assert.Throws<ArgumentException>(() =>
            HttpClientUtilities.ThrowIfRequestFailed(new HttpResponseMessage(HttpStatusCode.NotFound), "test"));
        // Unlike 404, which gives ArgumentException, 401 and 403 must raise another exception type
        // whose message names the status.
        foreach (var status in new[] { HttpStatusCode.Unauthorized, HttpStatusCode.Forbidden })
        {
            var e = Assert.ThrowsAny<Exception>(() =>
                HttpClientUtilities.ThrowIfRequestFailed(new HttpResponseMessage(status), "test"));
            Assert.Contains(status.ToString(), e.Message);
            Assert.IsNotType<ArgumentException>(e);
        }
    }
}
