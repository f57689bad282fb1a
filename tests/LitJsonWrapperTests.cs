/*
 * Parses a JSON document and reads it back through the wrapper's typed accessors: a list by key,
 * an element by index through list, string, float, int and boolean fields, and Contains for an
 * absent key.
 */
using LitJsonWrapper;
using Xunit;

public class LitJsonWrapperTests
{
    [Fact]
    public void ParsedJsonIsReadThroughTheWrapper()
    {
        JsonObject root = JsonParser.ParseJson(
            "{\"dialogs\":[{\"id\":\"intro\",\"lines\":[\"hi\",\"bye\"],\"speed\":1.5,\"count\":3,\"auto\":true}]}");

        JsonList dialogs = root.List("dialogs");
        JsonObject first = (JsonObject)dialogs.list[0];

        Assert.Equal(1, dialogs.Count);
        Assert.Equal("intro", first.String("id"));
        Assert.Equal("bye", first.List("lines").String(1));
        Assert.Equal(1.5f, first.Float("speed"));
        Assert.Equal(3, first.Int("count"));
        Assert.True(first.Boolean("auto"));
        Assert.False(first.Contains("missing"));
    }
}
