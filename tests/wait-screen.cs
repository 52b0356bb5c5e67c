// Program.ShowWaitScreen opens the wait screen on its own thread, Program.HideWaitScreen closes it.
using System.Threading;
using System.Windows.Forms;

// Program is looked up by name through reflection in the assembly that holds ScreenWait.
var program = typeof(NewInsManager_On.ScreenWait).Assembly.GetType("NewInsManager_On.Program");
Func<int, bool> formsOpen = count =>
{
    // Polls up to 50 times, 100 ms apart, so each check waits at most about five seconds for the
    // open-form count to match.
    for (int i = 0; i < 50 && Application.OpenForms.Count != count; i++)
    {
        Thread.Sleep(100);
    }
    return Application.OpenForms.Count == count;
};
program.GetMethod("ShowWaitScreen").Invoke(null, null);
bool shown = formsOpen(1);
program.GetMethod("HideWaitScreen").Invoke(null, null);
bool hidden = formsOpen(0);
Console.WriteLine("shown: " + shown + ", hidden: " + hidden);
