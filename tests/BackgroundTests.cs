/*
 * Tests for choosing background pictures: BlackMenu following the MenuBackground setting, the
 * gameplay background chosen by BackgroundIndex from a Backgrounds folder, and TexturePreview's
 * three slots for pictures and video thumbnails. Each test gets its own random temporary folder,
 * which Picture fills with small PNG files of a given size, so the tests can tell pictures apart
 * by width and height. Tests that read the data folder point PROGRAM_DATA at that folder. Dispose
 * undoes this, resets both background settings and deletes the folder, because the settings and
 * the environment variable are shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BackgroundTests : IDisposable
{
    /// <summary>
    /// One frame at 60 frames per second, the delta passed to Engine.Frame.
    /// </summary>
    private const float Step = 1f / 60f;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a folder of its own.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public BackgroundTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        SettingsController.MenuBackground.Reset();
        SettingsController.BackgroundIndex.Reset();
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void BlackMenuShowsTheBackgroundTheSettingPicks()
    {
        Engine.Reset();
        // Fourteen distinct 1×1 textures fill the fields background0 to background13, found by
        // name through reflection, so each setting value can be matched to exactly one texture.
        Texture2D[] textures = Enumerable.Range(0, 14).Select(i => new Texture2D(1, 1)).ToArray();
        GameObject go = new GameObject("Background", typeof(RectTransform));
        BlackMenu menu = go.AddComponent<BlackMenu>();
        for (int i = 0; i < textures.Length; i++)
        {
            typeof(BlackMenu).GetField("background" + i).SetValue(menu, textures[i]);
        }
        menu.defaultMaterial = new Material();
        menu.alternateMaterial = new Material();
        // The test adds only RectTransform and BlackMenu, so this RawImage comes with BlackMenu.
        RawImage image = go.GetComponent<RawImage>();
        SettingsController.MenuBackground.CurrentValue = 3;
        Engine.Frame(Step);
        Assert.Same(textures[3], image.texture);
        Assert.Same(menu.defaultMaterial, image.material);
        Assert.Equal(Color.white, image.color);

        // A change shows at the next fixed step.
        SettingsController.MenuBackground.CurrentValue = 14;
        // Two frames of 1/60 s add up to about 0.033 s, past the stub's 0.02 s fixedDeltaTime, so
        // at least one fixed step runs between the change and the checks.
        Engine.Frames(2, Step);
        // Value 14 is one past the last texture: the image shows no texture and turns black.
        Assert.Null(image.texture);
        Assert.Equal(Color.black, image.color);
        SettingsController.MenuBackground.CurrentValue = 0;
        Engine.Frames(2, Step);
        Assert.Same(textures[0], image.texture);
        // Value 0 uses the alternate material, where value 3 used the default one.
        Assert.Same(menu.alternateMaterial, image.material);
        Assert.Equal(Color.white, image.color);
    }

    /// <summary>
    /// Writes a PNG of width × height pixels, all of one value, and returns its path; the tests
    /// only compare sizes.
    /// </summary>
    private string Picture(string name, int width, int height)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, TextureArchiveTests.Png(width, Enumerable.Repeat(0xFF0000FFu, width * height).ToArray()));
        return path;
    }

    // background_index picks a picture of Backgrounds/ in the data folder (by name) behind a song without its own.
    [Fact]
    public void TheBackgroundSettingPicksAPictureOfTheDataFolderBehindTheSong()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", folder);
        string pictures = Directory.CreateDirectory(Path.Combine(folder, "Backgrounds")).FullName;
        // The renamed file keeps its PNG contents under a .jpg name, and the text file added next
        // to the pictures is not a picture at all.
        File.Move(Picture("tall.png", 2, 4), Path.Combine(pictures, "a tall.jpg"));
        File.Move(Picture("wide.png", 4, 2), Path.Combine(pictures, "b wide.png"));
        File.WriteAllText(Path.Combine(pictures, "a wide.txt"), "");
        string song = Directory.CreateDirectory(Path.Combine(folder, "song")).FullName;
        File.WriteAllText(Path.Combine(song, "notes.chart"), ChartTests.Song);
        // Sorted by name the folder holds "a tall.jpg", "a wide.txt", "b wide.png"; index 1 giving
        // the 4-pixel-wide picture shows that the text file is left out and index 1 is "b
        // wide.png".
        SettingsController.BackgroundIndex.CurrentValue = 1;

        GameplayTests.Load(SongEntry.FromFolder(song), GameplayTests.Bot);

        // Single throws unless exactly one Image is named Background.
        Image background = UnityEngine.Object.FindObjectsOfType<Image>().Single(image => image.name == "Background");
        Assert.True(background.enabled);
        Assert.Equal(4, background.sprite.texture.width);
    }

    /// <summary>
    /// The RawImage sits on an "Image" child of a frame named after the slot; the tests read the
    /// frame's activeSelf through transform.parent to see whether a whole slot is hidden.
    /// </summary>
    private static RawImage Slot(string name)
    {
        RectTransform frame = WidgetTests.Rect(name);
        return WidgetTests.Rect("Image", frame).gameObject.AddComponent<RawImage>();
    }

    [Fact]
    public void TexturePreviewShowsTheNeighboursOfAPictureScaledToTheirShape()
    {
        GlobalVariables globals = TestWorld.Start();
        globals.backgroundPaths = new[] { Picture("wide.png", 4, 2), Picture("tall.png", 2, 4), Picture("square.png", 2, 2) };
        TexturePreview preview = new GameObject("Preview").AddComponent<TexturePreview>();
        preview.PreviousImage = Slot("Previous");
        preview.CurrentImage = Slot("Current");
        preview.NextImage = Slot("Next");
        preview.SetImagesVisible(true);

        // Page 1 is the 2×4 picture; each slot is scaled so its longer side is 1: the 4×2 picture
        // before it gets (1, 0.5), the 2×4 one (0.5, 1) and the 2×2 one after it (1, 1).
        preview.ShowPageWithPreload(1);
        Assert.Equal(4, preview.PreviousImage.texture.width);
        Assert.Equal(new Vector3(1f, 0.5f, 1f), preview.PreviousImage.transform.localScale);
        Assert.Equal(new Vector3(0.5f, 1f, 1f), preview.CurrentImage.transform.localScale);
        Assert.Equal(new Vector3(1f, 1f, 1f), preview.NextImage.transform.localScale);
        Assert.True(preview.CurrentImage.enabled && preview.CurrentImage.transform.parent.gameObject.activeSelf);

        // -1 is "random": nothing is current and the first picture comes next.
        preview.ShowPageWithPreload(-1);
        Assert.False(preview.PreviousImage.transform.parent.gameObject.activeSelf);
        Assert.False(preview.CurrentImage.enabled);
        Assert.Equal(4, preview.NextImage.texture.width);

        // The last picture has no next one.
        preview.ShowPageWithPreload(2);
        Assert.False(preview.NextImage.transform.parent.gameObject.activeSelf);
        Assert.Equal(2, preview.CurrentImage.texture.height);
    }

    [Fact]
    public void TexturePreviewTreatsAnIndexPastTheListAsRandom()
    {
        GlobalVariables globals = TestWorld.Start();
        globals.backgroundPaths = new[] { Picture("wide.png", 4, 2) };
        TexturePreview preview = new GameObject("Preview").AddComponent<TexturePreview>();
        preview.PreviousImage = Slot("Previous");
        preview.CurrentImage = Slot("Current");
        preview.NextImage = Slot("Next");
        preview.SetImagesVisible(true);

        // With one picture, index 3 acts like -1: nothing is current and the only picture is shown
        // as next.
        preview.ShowPageWithPreload(3);
        Assert.False(preview.CurrentImage.enabled);
        Assert.Equal(4, preview.NextImage.texture.width);
    }

    [Fact]
    public void TexturePreviewShowsAVideoByItsCachedThumbnail()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", folder);
        Directory.CreateDirectory(Path.Combine(folder, "Thumbnails"));
        // The thumbnail lies under Thumbnails in the data folder with the video's name and a .png
        // extension; its width of 3 is what identifies it below.
        File.Move(Picture("clip.png", 3, 1), Path.Combine(folder, "Thumbnails", "clip.png"));
        GlobalVariables globals = TestWorld.Start();
        globals.videos = new[] { Path.Combine(folder, "clip.mp4"), Path.Combine(folder, "other.mp4") };
        TexturePreview preview = new GameObject("Preview").AddComponent<TexturePreview>();
        preview.PreviousImage = Slot("Previous");
        preview.CurrentImage = Slot("Current");
        preview.NextImage = Slot("Next");
        preview.SetImagesVisible(true);

        // With true the pages come from globals.videos; other.mp4 has no thumbnail, so the next
        // slot's image is disabled while its frame is not checked.
        preview.ShowPageWithPreload(0, true);
        Assert.Equal(3, preview.CurrentImage.texture.width);
        Assert.False(preview.NextImage.enabled);

        // With no video list the current slot's whole frame is hidden.
        globals.videos = null;
        preview.ShowPageWithPreload(0, true);
        Assert.False(preview.CurrentImage.transform.parent.gameObject.activeSelf);
    }
}
