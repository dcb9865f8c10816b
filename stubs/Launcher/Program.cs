// The host's part, as Android plays it: starts the web service stand-in at Util.envURL, creates
// MainActivity, runs its lifecycle (create, start, resume) and prints the visible page. Then it
// reads a finger's actions from standard input, one a line, and prints the screen after each:
//   tap TEXT | type PLACEHOLDER = TEXT | return PLACEHOLDER | back | clip TEXT | offline | online
//   | pause | resume | print | quit
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using dalvadex.Droid;
using dalvadex.Helpers;

await Carrier.ServiceHost.Build(new[] { "--urls", Util.envURL.TrimEnd('/') }).StartAsync();
var activity = new MainActivity();
activity.PerformCreate(new Bundle());
activity.PerformStart();
activity.PerformResume();
Settle();
Console.Write(Screen.Print());

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    var space = line.IndexOf(' ');
    var command = space < 0 ? line : line.Substring(0, space);
    var argument = space < 0 ? "" : line.Substring(space + 1);
    bool done = true;
    switch (command)
    {
        case "tap": done = Screen.Tap(argument); break;
        case "type":
            var parts = argument.Split(" = ", 2);
            done = parts.Length == 2 && Screen.Type(parts[0], parts[1]);
            break;
        case "return": done = Screen.Return(argument); break;
        case "back": Screen.Back(); break;
        case "clip":
            Looper.MainLooper.Run(() => ((ClipboardManager)Forms.Context.GetSystemService("clipboard")).PrimaryClip = ClipData.NewPlainText("", argument));
            break;
        case "offline": Looper.MainLooper.Run(() => CrossConnectivity.Current.SetConnected(false)); break;
        case "online": Looper.MainLooper.Run(() => CrossConnectivity.Current.SetConnected(true)); break;
        case "pause": activity.PerformPause(); break;
        case "resume": activity.PerformResume(); break;
        case "print": break;
        case "quit": return;
        case "": continue;
        default: done = false; break;
    }
    if (!done)
        Console.WriteLine("(nothing takes '" + line + "')");
    Settle();
    Console.Write(Screen.Print());
}

// Lets the app finish what the action started (service calls, popups) before the screen is read.
static void Settle()
{
    Looper.MainLooper.Idle();
    Thread.Sleep(400);
    Looper.MainLooper.Idle();
}
