/*
 * Tests the Start scene's more-games panel against a local HTTP server that MoreServer runs over a
 * temp folder. Each test instance points HTTP_PROXY at that server and forces English, and Dispose
 * restores the earlier proxy and language, stops the server and deletes the folder. Serve rewrites
 * the folder with an optional list at MoreGame/test2.php and a logo and a bg picture for each id.
 * What the game downloads lands under persistentDataPath, which Saved resolves.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// More games in the Start scene, with the server stand-in on 127.0.0.1 serving files that the test
/// writes, reached through HTTP_PROXY.
/// </summary>
public class MoreGamesTests : IDisposable
{
    // A 2 x 1 PNG: pictures saved from the server are 2 pixels wide, the bundled placeholders 100.
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAADUlEQVR4nGP438AARAAMfgL/LyTkkgAAAABJRU5ErkJggg==");
    /// <summary>
    /// The GUID in "N" format is 32 hex digits without dashes, so each test instance gets its own
    /// folder.
    /// </summary>
    readonly string site = Path.Combine(Path.GetTempPath(), "more-site-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured before the constructor changes them, so Dispose can put them back.
    /// </summary>
    readonly string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
    readonly SystemLanguage language = Application.systemLanguage;
    readonly MoreServer server;

    public MoreGamesTests()
    {
        server = new MoreServer(site);
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + server.Port);
        Application.systemLanguage = SystemLanguage.English;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HTTP_PROXY", proxy);
        Application.systemLanguage = language;
        server.Dispose();
        if (Directory.Exists(site)) Directory.Delete(site, true);
    }

    /// <summary>
    /// Doubled braces in the interpolated string become literal braces. List("2", "a") gives
    /// [{"mainID":"a","Version":"2","ChineseInfo":"中a","EnglishInfo":"About
    /// a","DownLoadPath":"com.example.a"}].
    /// </summary>
    static string List(string version, params string[] ids) => "[" + string.Join(",", ids.Select(id =>
        $"{{\"mainID\":\"{id}\",\"Version\":\"{version}\",\"ChineseInfo\":\"中{id}\",\"EnglishInfo\":\"About {id}\",\"DownLoadPath\":\"com.example.{id}\"}}")) + "]";

    /// <summary>The server's files, anew: the list (none for null) and both pictures of each id.</summary>
    void Serve(string list, params string[] ids)
    {
        // Clearing first means no list or picture from an earlier Serve is left behind.
        if (Directory.Exists(site)) Directory.Delete(site, true);
        Directory.CreateDirectory(Path.Combine(site, "MoreGame/MoreImage/logo_googleplay"));
        Directory.CreateDirectory(Path.Combine(site, "MoreGame/MoreImage/bg_googleplay"));
        // Without a list file, the list request fails.
        if (list != null) File.WriteAllText(Path.Combine(site, "MoreGame/test2.php"), list);
        foreach (var id in ids)
            foreach (var dir in new[] { "logo", "bg" }) File.WriteAllBytes(Path.Combine(site, $"MoreGame/MoreImage/{dir}_googleplay/{id}.png"), Png);
    }

    static string Saved(string file) => Path.Combine(Application.persistentDataPath, file);
    static Transform Panel => GameObject.Find("Canvas").transform.Find("moreController/more");
    /// <summary>
    /// The cells are the content's children, in sibling order.
    /// </summary>
    static Transform[] Cells => Panel.Find("Rect/Content_h").Cast<Transform>().ToArray();
    static Image Part(Transform cell, string name) => cell.Find(name).GetComponent<Image>();
    static Text Words(Transform cell, string name) => cell.Find(name).GetComponent<Text>();

    static void Reload()
    {
        Host.LoadScene("Start");
        Host.Frame();
    }

    [Fact]
    public void UpdateSavesTheListAndPicturesOfANewVersionOnly()
    {
        // An error, a list that is not JSON, and a game whose id leads out of the folders change nothing.
        foreach (var (list, ids) in new[] { (null, new string[0]), ("<html>busy</html>", new string[0]), (List("2", "digger", "../../x"), new[] { "digger" }) })
        {
            Serve(list, ids);
            // The id "../../x" turns logo_googleplay/../../x.png into MoreGame/x.png, so this file
            // really is served there; the test checks that nothing escapes into
            // persistentDataPath/x.png.
            File.WriteAllBytes(Path.Combine(site, "MoreGame/x.png"), Png);
            World.Open("Start");
            World.Play("wait 0.1");
            Assert.Equal("", PlayerPrefs.GetString("MoreVersion"));
            Assert.False(File.Exists(Saved("more_googleplay.txt")));
            Assert.False(File.Exists(Saved("x.png")));
            Assert.False(moreInfo.instance.isFinishUpdate);
        }

        Serve(List("2", "mixer", "digger"), "mixer", "digger");
        World.Open("Start");
        World.Play("wait 0.1");
        Assert.Equal("2", PlayerPrefs.GetString("MoreVersion"));
        // The saved list is exactly the served text.
        Assert.Equal(List("2", "mixer", "digger"), File.ReadAllText(Saved("more_googleplay.txt")));
        foreach (var id in new[] { "mixer", "digger" })
            foreach (var dir in new[] { "logo", "bg" }) Assert.Equal(Png, File.ReadAllBytes(Saved($"MoreImage/{dir}/{id}.png")));

        // The same version again: the update is finished at once and no picture is asked for.
        while (server.Requested.TryDequeue(out _)) { }
        Reload();
        World.Play("wait 0.1");
        Assert.True(moreInfo.instance.isFinishUpdate);
        // When the saved version matches, the list is the only request made.
        Assert.Equal(new[] { "/MoreGame/test2.php" }, server.Requested.ToArray());
    }

    [Fact]
    public void ShowListsTheGamesInTwoRowsTurnsTheIconAndOpensTheirStorePages()
    {
        // Nothing saved and an error from the server: the bundled list and pictures, in English.
        Serve(null);
        World.Open("Start");
        // With no saved list and a failing server, the three bundled games are shown.
        Assert.Equal(new[] { "firetruck", "roadroller", "garbagetruck" }, Cells.Select(c => c.name));
        var content = (RectTransform)Panel.Find("Rect/Content_h");
        Assert.Equal(new Vector2(480 * 2 + 200, 819), content.sizeDelta);
        Assert.Same(content, Panel.Find("Rect").GetComponent<ScrollRect>().content);
        Assert.Equal("Little Fire Truck: drive out and put out the fires", Words(Cells[0], "txt_info").text);
        Assert.Equal("Download", Words(Cells[0], "bg_download/txt_download").text);
        Assert.Equal("English", Words(Cells[0], "txt_info").font.name);
        Assert.Equal("firetruck", Part(Cells[0], "bg_game").sprite.name);

        World.Play("click btn_more");
        Assert.True(Panel.gameObject.activeSelf);
        // Opening the panel lays the cells out on exactly two distinct heights.
        Assert.Equal(2, Cells.Select(c => c.localPosition.y).Distinct().Count());
        World.Play("wait 3");
        // After 3 s, the more button shows the second cell's icon sprite.
        Assert.Same(Part(Cells[1], "bg_icon").sprite, World.Find("btn_more").GetComponent<Image>().sprite);
        World.Play("click roadroller");
        // A cell click opens the Play Store details page with the cell's DownLoadPath as the id.
        Assert.True(World.Logged("OpenURL https://play.google.com/store/apps/details?id=com.example.roadroller"));
        World.Play("click btn_quit");
        Assert.False(Panel.gameObject.activeSelf);

        // A list saved by an update: its games and downloaded pictures, in Chinese.
        Serve(List("2", "mixer", "digger"), "mixer", "digger");
        // The first Open downloads the version-2 list and its pictures; Reload then builds the
        // panel from what was saved, in Chinese.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        World.Open("Start");
        World.Play("wait 0.1");
        Reload();
        Assert.Equal(new[] { "mixer", "digger" }, Cells.Select(c => c.name));
        Assert.Equal("中digger", Words(Cells[1], "txt_info").text);
        Assert.Equal("下载", Words(Cells[1], "bg_download/txt_download").text);
        Assert.Equal("ChineseSimplified", Words(Cells[1], "txt_info").font.name);
        // A texture width of 2 means the downloaded pictures are used, not the 100-wide bundled
        // ones.
        Assert.Equal(2, Part(Cells[1], "bg_game").sprite.texture.width);
        Assert.Equal(2, Part(Cells[1], "bg_icon").sprite.texture.width);
    }
}
