// Runs the game's scene in real time; each line of input taps the shown button of that name, or NAME=TEXT types into an input field.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.UI;
using Host = UnityEngine.Host;
using Object = UnityEngine.Object;

var scene = new GameScene(args.Length > 0 ? args[0] : null);
scene.Load();
var lines = new BlockingCollection<string>();
// Console.ReadLine blocks, so a background thread queues the input and the frame loop never waits
// on it; end of input completes the queue and stops the loop.
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
PrintButtons();
while (!lines.IsCompleted)
{
    string line;
    while (lines.TryTake(out line))
    {
        // Only objects active in the hierarchy are found, so hidden ones can't be tapped or typed
        // into; a button of the same name wins over a field.
        var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == line);
        var typed = line.Split('=', 2);
        var field = Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.gameObject.name == typed[0]);
        if (button) button.onClick.Invoke();
        else if (field && typed.Length == 2) field.text = typed[1];
        else if (line != "") Console.WriteLine("Nothing shown is called " + line);
        PrintButtons();
    }
    // Passes the time since the last frame, so Time.time stays equal to the stopwatch, advancing
    // about 0.02 s per pass.
    Host.Frame((float)clock.Elapsed.TotalSeconds - UnityEngine.Time.time);
    Thread.Sleep(20);
}

static void PrintButtons()
{
    Console.WriteLine("Buttons: " + string.Join(" | ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name)));
}
