// Stands in for the Windows Phone 8 frame, its pages and navigation.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();
        private Uri currentSource;

        public IEnumerable<JournalEntry> BackStack { get { return backStack; } }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public event EventHandler<ObscuredEventArgs> Obscured;

        public event EventHandler Unobscured;

        /// <summary>
        /// Shows a new page of the x:Class that the XAML the path names declares; the query stays
        /// on the event.
        /// </summary>
        public bool Navigate(Uri source)
        {
            Assembly assembly = Application.Current.GetType().Assembly;
            XElement xaml = Application.ReadXaml(assembly, source.OriginalString.Split('?')[0].TrimStart('/'));
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(source));
                return false;
            }

            UIElement page = (UIElement)Activator.CreateInstance(assembly.GetType(xaml.Attribute(Application.Xaml + "Class").Value, true));
            if (Content != null)
                backStack.Push(new JournalEntry(currentSource, Content));
            // Navigation is synchronous here: the page is built and shown, and Navigated and
            // Loaded are raised, before Navigate returns; Silverlight finishes navigating later,
            // so Content is still the old page right after the call.
            Show(page, source, NavigationMode.New);
            return true;
        }

        public JournalEntry RemoveBackEntry()
        {
            return backStack.Count > 0 ? backStack.Pop() : null;
        }

        // Host-side: a fast resume's navigation, before the New one that resumes the app.
        public void RaiseResetNavigation()
        {
            Navigated?.Invoke(this, new NavigationEventArgs(currentSource, Content, NavigationMode.Reset));
        }

        // Host-side: the lock screen or a call covers the app, and goes away.
        public void RaiseObscured()
        {
            Obscured?.Invoke(this, new ObscuredEventArgs());
        }

        public void RaiseUnobscured()
        {
            Unobscured?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Host-side: the hardware back key. Unless the page cancels it, the frame goes back, or
        /// with nothing to go back to the app closes; returns whether it closed.
        /// </summary>
        public bool PressBackKey()
        {
            CancelEventArgs args = new CancelEventArgs();
            ((PhoneApplicationPage)Content).OnBackKeyPress(args);
            if (args.Cancel)
                return false;
            if (backStack.Count == 0)
            {
                // Only Closing is raised and the process, frame and page stay as they are, where
                // the phone ends the app after Closing.
                PhoneApplicationService.Current.RaiseClosing();
                return true;
            }

            JournalEntry entry = backStack.Pop();
            Show(entry.Page, entry.Source, NavigationMode.Back);
            return false;
        }

        private void Show(UIElement page, Uri source, NavigationMode mode)
        {
            Content = page;
            currentSource = source;
            Navigated?.Invoke(this, new NavigationEventArgs(source, page, mode));
            RaiseLoaded(page);
        }

        private static void RaiseLoaded(UIElement element)
        {
            if (element is FrameworkElement)
                ((FrameworkElement)element).RaiseLoaded();
            if (element is ContentControl)
                RaiseLoaded(((ContentControl)element).Content);
            if (element is Grid)
            {
                foreach (UIElement child in ((Grid)element).Children)
                    RaiseLoaded(child);
            }
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    public class ObscuredEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Reset
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, object content, NavigationMode navigationMode)
        {
            Uri = uri;
            Content = content;
            NavigationMode = navigationMode;
        }

        public Uri Uri { get; private set; }

        public object Content { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class JournalEntry
    {
        internal JournalEntry(Uri source, UIElement page)
        {
            Source = source;
            Page = page;
        }

        public Uri Source { get; private set; }

        internal UIElement Page { get; private set; }
    }
}
