// Stands in for the native platform plug-in: its alert prints as the device would show it.
public class NativeBridge
{
    public static NativeBridge Instance { get; } = new NativeBridge();

    public void ShowMessage(string title, string message, string button)
    {
        System.Console.WriteLine("[alert] " + title + ": " + message + " [" + button + "]");
    }
}
