using System.Collections.Concurrent;
using System.Reflection;

namespace DRADEREX.Eclipse.Toolbox.Tests.Support;

/// <summary>
/// The Toolbox running on its own UI thread, started as Program.Main starts it (or through
/// Program.Main itself), and reached through its window's controls.
/// </summary>
public sealed class RunningToolbox : IDisposable
{
    // Mono's WindowsFormsSynchronizationContext posts to one control made on the first thread that
    // used it, so every Toolbox of the test run runs on this one UI thread, one after another.
    private static readonly BlockingCollection<Action> Starts = [];
    private static readonly Thread UiThread = StartUiThread();
    private readonly ManualResetEventSlim _closed = new();
    private readonly List<IAsyncResult> _clicks = [];
    private Exception? _failure;

    private static Thread StartUiThread()
    {
        var thread = new Thread(() =>
        {
            foreach (var start in Starts.GetConsumingEnumerable())
            {
                start();
            }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return thread;
    }

    public RunningToolbox(Action? start = null)
    {
        _ = UiThread;
        Starts.Add(() =>
        {
            try
            {
                (start ?? (() => new App().Run()))();
            }
            catch (Exception exception)
            {
                _failure = exception;
            }
            finally
            {
                _closed.Set();
            }
        });
        try
        {
            Window = StandIns.WaitFor(() => _failure == null ? Application.OpenForms.OfType<MainWindow>().FirstOrDefault(w => w.IsHandleCreated && w.Visible) : throw _failure, "the main window");
            // The Pro panel is set up once the window is shown; its "checking" label goes then. The
            // RavenDB monitor's first checks, which run Chocolatey twice, are let finish too.
            WaitFor(() => !Control<Label>("eclipseProComponent", "lblCheckingStatus").Visible, "the Pro panel to be set up");
            WaitFor(() => Control<Label>("eclipseProComponent", "lblRavenVersion").Text != string.Empty, "the RavenDB check");
        }
        catch
        {
            Close();
            throw;
        }
        Thread.Sleep(1000);
    }

    public MainWindow Window { get; } = null!;

    public T OnUi<T>(Func<T> read) => (T)Window.Invoke(read);

    public void OnUi(Action act) => Window.Invoke(act);

    /// <summary>
    /// A field of the window, or of one of its components when a component name is given.
    /// </summary>
    public T Control<T>(string component, string? name = null)
    {
        var owner = Field<object>(Window, component);
        return name == null ? (T)owner : Field<T>(owner, name);
    }

    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(owner)!;
    }

    /// <summary>
    /// Runs an action of the Toolbox on its UI thread, as a click would, and waits for it to end.
    /// </summary>
    public void Run(Func<Task> action, int seconds = 180)
    {
        var task = OnUi(action);
        StandIns.WaitFor(() => task.IsCompleted, "the action to end", seconds);
        task.GetAwaiter().GetResult();
    }

    public string Text(string component, string? label) => OnUi(() => Control<Control>(component, label).Text);

    public bool InSight(string component, string? control) => OnUi(() => InSight(Control<Control>(component, control)));

    /// <summary>
    /// Whether a user sees the whole control, once the panels that scroll have scrolled to it: it is
    /// visible, and inside the client area of every parent up to its window.
    /// </summary>
    private static bool InSight(Control control)
    {
        for (var parent = control.Parent; parent != null; parent = parent.Parent)
        {
            if (parent is ScrollableControl { AutoScroll: true } panel)
            {
                var shown = panel.RectangleToClient(control.RectangleToScreen(control.ClientRectangle));
                static int Shift(int near, int far, int size) => near < 0 ? near : Math.Max(0, Math.Min(far - size, near));
                panel.AutoScrollPosition = new System.Drawing.Point(Shift(shown.Left, shown.Right, panel.ClientSize.Width) - panel.AutoScrollPosition.X, Shift(shown.Top, shown.Bottom, panel.ClientSize.Height) - panel.AutoScrollPosition.Y);
            }
        }
        var bounds = control.RectangleToScreen(control.ClientRectangle);
        for (var parent = control.Parent; parent != null; parent = parent.Parent)
        {
            if (!parent.RectangleToScreen(parent.ClientRectangle).Contains(bounds))
            {
                return false;
            }
        }
        return control.Visible;
    }

    /// <summary>
    /// The names of the shown controls beside a control that lie over it.
    /// </summary>
    public string[] Overlapping(string component, string name) => OnUi(() =>
    {
        var control = Control<Control>(component, name);
        return control.Parent.Controls.Cast<Control>().Where(other => other != control && other.Visible && other.Bounds.IntersectsWith(control.Bounds)).Select(other => other.Name).ToArray();
    });

    /// <summary>
    /// Clicks a button or menu item on the UI thread and returns without waiting for what it starts.
    /// A menu item is reached through the "..." button that opened its menu, which must be in sight.
    /// </summary>
    public void Click(string component, string? name)
    {
        Assert.True(OnUi(() => InSight(Control<object>(component, name!) switch
        {
            ToolStripItem => Field<Control?>(Control<object>(component), "btnContextMenu") ?? Field<Control>(Control<object>(component), "_currentContextMenu"),
            var button => (Control)button
        })), $"{name} is out of sight");
        _clicks.Add(Window.BeginInvoke(() =>
        {
            var item = Control<object>(component, name!);
            if (item is ToolStripItem menuItem) menuItem.PerformClick(); else ((Button)item).PerformClick();
        }));
    }

    public void WaitFor(Func<bool> probe, string what, int seconds = 90) => StandIns.WaitFor(() => OnUi(probe), what, seconds);

    public void WaitForText(string component, string label, string text, int seconds = 90)
    {
        WaitFor(() => Control<Control>(component, label).Text == text, $"{component}.{label} to show \"{text}\" (shows \"{Text(component, label)}\")", seconds);
    }

    /// <summary>
    /// Clicks a link label on the UI thread.
    /// </summary>
    public void ClickLink(string component, string name)
    {
        Assert.True(InSight(component, name), $"{name} is out of sight");
        _clicks.Add(Window.BeginInvoke(() =>
        {
            var link = Control<LinkLabel>(component, name);
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(link, [new LinkLabelLinkClickedEventArgs(link.Links[0])]);
        }));
    }

    /// <summary>
    /// Answers the message box the Toolbox shows with the button of that name (Yes, No).
    /// </summary>
    public static void Answer(DialogResult result)
    {
        var box = StandIns.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.GetType().Name.Contains("MessageBox")), "the message box");
        box.Invoke(() => box.Controls.OfType<Button>().First(button => button.Text == result.ToString()).PerformClick());
    }

    /// <summary>
    /// The open form of a type, once it is shown (a dialog the Toolbox opened).
    /// </summary>
    public static T Dialog<T>() where T : Form
    {
        return StandIns.WaitFor(() => Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible), typeof(T).Name);
    }

    /// <summary>
    /// Closes the window once the clicks, and the dialogs they opened, have ended: Mono's message
    /// loop never ends when its window closes inside a dialog's loop, and every later Toolbox
    /// would wait behind it. A dialog left open, by a click or by the start, is closed first.
    /// </summary>
    private bool Close()
    {
        if (Window == null || !_clicks.All(click => click.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30))))
        {
            foreach (var dialog in Application.OpenForms.Cast<Form>().Where(form => form != Window).ToList())
            {
                dialog.BeginInvoke(dialog.Close);
            }
        }
        var ended = _clicks.All(click => click.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)));
        Window?.BeginInvoke(Window.Close);
        return ended && _closed.Wait(TimeSpan.FromSeconds(30));
    }

    public void Dispose() => Assert.True(Close(), "The Toolbox did not close");
}
