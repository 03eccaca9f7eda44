/*
 * Tests the card-reader actions of the Home controller, which call the reader service at
 * AppSettings:ReaderUrl. Each action answers with a JSON string that itself holds an object of
 * code, message and data. BeginRead must come before ReadKtp, and that state is shared across
 * clients, so every test sets or clears it before checking.
 */
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

public class ReaderTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public ReaderTests(AppFixture f) => this.f = f;

    /// <summary>POSTs an empty JSON body to /Home/{action}; the answer is a JSON string holding the JSON.</summary>
    static async Task<JObject> Post(HttpClient c, string action)
    {
        var res = await c.PostAsync("/Home/" + action, new StringContent("{}", Encoding.UTF8, "application/json"));
        // The body is parsed twice: first into a string, then that string into an object.
        return JObject.Parse(JsonConvert.DeserializeObject<string>(await res.Content.ReadAsStringAsync())!);
    }

    [Fact]
    public async Task J1_BeginRead_ReaderAcceptsAndNextStepIsRead()
    {
        var resp = await Post(f.Client(), "BeginRead");
        Assert.Equal(200, (int)resp["code"]!);
        Assert.Equal("READ", (string?)resp["message"]);
    }

    [Fact]
    public async Task J2_ReadKtp_AfterBeginRead_GivesTheCardData()
    {
        var c = f.Client();
        await Post(c, "BeginRead");
        var resp = await Post(c, "ReadKtp");
        Assert.Equal(201, (int)resp["code"]!);
        Assert.Equal("Read Card In Progress", (string?)resp["message"]);
        // data is itself another JSON string, holding the card's biodata and the photo.
        var data = JObject.Parse((string)resp["data"]!);
        Assert.Equal("DEWI LESTARI", (string?)data["biodata"]!["nama"]);
        Assert.NotNull(data["photo"]);
    }

    [Fact]
    public async Task J2_ReadKtp_WithoutBeginRead_IsNotReady()
    {
        var c = f.Client();
        await Post(c, "ReadKtp"); // ends a read another test may have begun
        var resp = await Post(c, "ReadKtp");
        Assert.Equal(401, (int)resp["code"]!);
        Assert.Equal("Not Ready", (string?)resp["message"]);
    }

    [Fact]
    public async Task J1_J2_ReaderNotAnswering_Failed()
    {
        // ReaderUrl is pointed at a loopback port where the test expects nothing to answer. Both
        // actions must then report code 500 and 'Failed' in the body.
        var c = f.Factory.WithWebHostBuilder(b => b.UseSetting("AppSettings:ReaderUrl", "http://127.0.0.1:1/")).CreateClient();
        foreach (var action in new[] { "BeginRead", "ReadKtp" })
        {
            var resp = await Post(c, action);
            Assert.Equal(500, (int)resp["code"]!);
            Assert.Equal("Failed", (string?)resp["message"]);
        }
    }
}
