// The host's part, as Android plays it: starts the web service stand-in at Util.envURL, creates
// MainActivity, runs its lifecycle (create, start, resume) and prints the visible page. Then it
// reads a finger's actions from standard input, one a line, and prints the screen after each:
//   tap TEXT (a text shown, or an image's FILE) | type LABEL = TEXT (an entry or editor by its
//   placeholder or the label beside it) | pick LABEL = ITEM | pick LABEL (prints its items)
//   | date LABEL = MM/dd/yyyy | time LABEL = HH:mm | return LABEL | back | clip TEXT | offline
//   | online | pause | resume | print | quit
// LABEL#2 (TEXT#2) is the second such view.
using System;
using System.Globalization;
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
    var parts = argument.Split(" = ", 2);
    switch (command)
    {
        case "tap": done = Screen.Tap(argument); break;
        case "type":
            done = parts.Length == 2 && Screen.Type(parts[0], parts[1]);
            break;
        case "pick":
            if (parts.Length == 2)
                done = Screen.Pick(parts[0], parts[1]);
            else if (Screen.Items(argument) is string items)
                Console.WriteLine(items);
            else
                done = false;
            break;
        case "date":
            done = parts.Length == 2 && DateTime.TryParseExact(parts[1], "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                && Screen.Date(parts[0], date);
            break;
        case "time":
            done = parts.Length == 2 && TimeSpan.TryParseExact(parts[1], @"h\:mm", CultureInfo.InvariantCulture, out var time)
                && Screen.Time(parts[0], time);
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
