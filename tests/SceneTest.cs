using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene on fresh storage, with the promotion server's files read from disk.
public abstract class SceneTest : IDisposable
{
    protected static readonly string SettingsURL = new Uri(Path.GetFullPath("promo-server/settings.xml")).AbsoluteUri;
    protected readonly StringWriter output = new StringWriter();
    protected readonly GameScene scene;

    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        Console.SetOut(output);
        scene = new GameScene(SettingsURL);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(scene.root);
        Host.Frame(0);
    }

    // A shown object, or null
    protected static RectTransform Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<RectTransform>().FirstOrDefault(t => t.gameObject.name == name);
    }

    protected static void Tap(string name)
    {
        Find(name).GetComponent<Button>().onClick.Invoke();
    }

    // Frames of a tenth of a second, with real time for downloads
    protected static void RunFor(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Host.Frame(0.1f);
            System.Threading.Thread.Sleep(10);
        }
    }

    protected static void RunUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 500 && !done(); frame++) RunFor(0.1f);
        Assert.True(done());
    }
}
