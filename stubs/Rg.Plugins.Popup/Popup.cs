// Stand-in for Rg.Plugins.Popup (Popup, PopupNavigation, IPopupNavigation, NavigationExtensions): a popup stack kept in memory
// that the text screen reads; no Android renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Animations")]

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// Platform entry of the popup library: start-up and the hardware back key.
    /// </summary>
    public static class Popup
    {
        /// <summary>True once the platform head called <see cref="Init"/>.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Called by the Android head with its activity (any object here).</summary>
        public static void Init(object context)
        {
            IsInitialized = true;
        }

        /// <summary>
        /// The top popup takes the back key first: its back handler runs and, when it does not
        /// handle the key, the popup is closed. With no popup open the handler runs instead.
        /// Returns true when a popup took the key.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>Navigation over the popup stack.</summary>
    public interface IPopupNavigation
    {
        /// <summary>Raised after a popup is added or removed.</summary>
        event EventHandler StackChanged;

        /// <summary>Open popups, the top one last (a copy).</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    /// <summary>Marker of a popup's open/close animation.</summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// The popup stack. A push adds the page at once (callers read the stack right after an
    /// un-awaited push) and raises its Appearing; a removal raises Disappearing. Removing from an
    /// empty stack or a page not on it does nothing. Safe to call from any thread.
    /// </summary>
    public class PopupNavigation : IPopupNavigation
    {
        static readonly PopupNavigation instance = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        /// <summary>The one popup navigation of the app.</summary>
        public static IPopupNavigation Instance => instance;

        public event EventHandler StackChanged;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (stack)
                    return stack.ToList();
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            var mainPage = Application.Current?.MainPage;
            if (mainPage != null && page.Parent == null)
            {
                page.Parent = mainPage;
                if (page.NavigationProxy != null && page.NavigationProxy.Inner == null)
                    page.NavigationProxy.Inner = mainPage.Navigation;
            }
            page.IsPlatformEnabled = true;
            lock (stack)
                stack.Add(page);
            page.SendAppearing();
            StackChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (stack)
                top = stack.LastOrDefault();
            return top == null ? Task.CompletedTask : RemovePageAsync(top, animate);
        }

        public Task PopAllAsync(bool animate = true)
        {
            foreach (var page in Enumerable.Reverse(PopupStack))
                RemovePageAsync(page, animate);
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            bool removed;
            lock (stack)
                removed = page != null && stack.Remove(page);
            if (removed)
            {
                page.SendDisappearing();
                StackChanged?.Invoke(this, EventArgs.Empty);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>Popup calls reached through a page's Navigation.</summary>
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsync(animate);
        }
    }
}
