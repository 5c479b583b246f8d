// Stand-in for ModernWpf's Frame and Page (outside code, not served here): a WPF Frame without the
// navigation bar that tells the pages it shows when they are navigated to and from.
using System.Windows.Navigation;
using ModernWpf.Media.Animation;

namespace ModernWpf.Controls
{
    public class Frame : System.Windows.Controls.Frame
    {
        private object? currentContent;

        public Frame()
        {
            NavigationUIVisibility = NavigationUIVisibility.Hidden;
            Navigated += OnFrameNavigated;
        }

        /// <summary>The transition is not animated: the content is shown at once.</summary>
        public bool Navigate(object content, object? extraData, NavigationTransitionInfo? infoOverride)
            => Navigate(content, extraData);

        /// <summary>Back to the empty frame (the page shown before is navigated from).</summary>
        public void NavigateDefault()
        {
            Navigate(null);
        }

        private void OnFrameNavigated(object sender, NavigationEventArgs e)
        {
            (currentContent as Page)?.RaiseNavigatedFrom(e);
            currentContent = e.Content;
            (currentContent as Page)?.RaiseNavigatedTo(e);
        }
    }

    public class Page : System.Windows.Controls.Page
    {
        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);

        internal void RaiseNavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
    }
}
