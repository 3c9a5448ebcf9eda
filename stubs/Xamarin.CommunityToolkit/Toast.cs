// Stand-in for Xamarin.CommunityToolkit (UI.Views.Options, Extensions: DisplayToastAsync, DisplaySnackBarAsync):
// a toast or snack bar is handed to the text screen through ToastExtensions.ToastShown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    /// <summary>The message of a toast or snack bar.</summary>
    public class MessageOptions
    {
        public string Message { get; set; }

        public Color Foreground { get; set; } = Color.Default;

        public Font Font { get; set; }

        public Thickness Padding { get; set; }
    }

    /// <summary>A short message shown for <see cref="Duration"/>.</summary>
    public class ToastOptions
    {
        public MessageOptions MessageOptions { get; set; } = new MessageOptions();

        public Color BackgroundColor { get; set; } = Color.Default;

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
    }

    /// <summary>A button of a snack bar.</summary>
    public class SnackBarActionOptions
    {
        public Func<Task> Action { get; set; }

        public string Text { get; set; }

        public Color ForegroundColor { get; set; } = Color.Default;

        public Color BackgroundColor { get; set; } = Color.Default;

        public Font Font { get; set; }

        public Thickness Padding { get; set; }
    }

    /// <summary>A toast with buttons.</summary>
    public class SnackBarOptions : ToastOptions
    {
        public IEnumerable<SnackBarActionOptions> Actions { get; set; } = new List<SnackBarActionOptions>();
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>A toast or snack bar on screen; the screen calls <see cref="RunActionAsync"/> when one of its buttons is tapped.</summary>
    public class ToastShownEventArgs : EventArgs
    {
        readonly TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();

        internal ToastShownEventArgs(ToastOptions options)
        {
            Message = options.MessageOptions?.Message;
            Duration = options.Duration;
            Actions = (options as SnackBarOptions)?.Actions?.ToList() ?? new List<SnackBarActionOptions>();
        }

        public string Message { get; }

        public TimeSpan Duration { get; }

        /// <summary>The snack bar's buttons (none for a toast).</summary>
        public IReadOnlyList<SnackBarActionOptions> Actions { get; }

        /// <summary>True once a button was tapped, false when the time ran out.</summary>
        public Task<bool> Result => result.Task;

        /// <summary>Taps a button: runs its action and closes the bar.</summary>
        public async Task RunActionAsync(SnackBarActionOptions action)
        {
            if (!result.TrySetResult(true))
                return;
            if (action.Action != null)
                await action.Action();
        }

        internal async Task<bool> CloseAfterDuration()
        {
            await Task.WhenAny(result.Task, Task.Delay(Duration));
            result.TrySetResult(false);
            return await result.Task;
        }
    }

    /// <summary>Toasts and snack bars over a page: raised as <see cref="ToastShown"/> for the screen, else written to the console.</summary>
    public static class ToastExtensions
    {
        /// <summary>Raised when a toast or snack bar is shown.</summary>
        public static event EventHandler<ToastShownEventArgs> ToastShown;

        public static Task DisplayToastAsync(this VisualElement visualElement, ToastOptions toastOptions)
        {
            return Show(visualElement, toastOptions);
        }

        /// <summary>Shows the bar; true when a button was tapped before <see cref="ToastOptions.Duration"/>.</summary>
        public static Task<bool> DisplaySnackBarAsync(this VisualElement visualElement, SnackBarOptions snackBarOptions)
        {
            return Show(visualElement, snackBarOptions);
        }

        static Task<bool> Show(VisualElement visualElement, ToastOptions options)
        {
            var shown = new ToastShownEventArgs(options);
            var handler = ToastShown;
            if (handler == null)
                Console.WriteLine("[Toast] " + shown.Message + string.Concat(shown.Actions.Select(a => " [" + a.Text + "]")));
            else
                handler(visualElement, shown);
            return shown.CloseAfterDuration();
        }
    }
}
