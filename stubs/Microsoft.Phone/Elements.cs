// Stands in for Silverlight's elements, controls, input and message box on Windows Phone 8.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        private static readonly Dispatcher UiDispatcher = new Dispatcher();

        public Dispatcher Dispatcher { get { return UiDispatcher; } }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public double Opacity { get; set; } = 1;
    }

    public class FrameworkElement : UIElement
    {
        // x:Name registrations of the XAML built onto this element
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public FrameworkElement Parent { get; internal set; }

        // Its own size when set, else its parent's, the screen's at the top.
        public double ActualWidth
        {
            // Silverlight gives 0 here until a layout pass and then the arranged size; this needs
            // no layout, so margins and a Grid's other children never shrink it.
            get { return !double.IsNaN(Width) ? Width : Parent != null ? Parent.ActualWidth : Application.Current.Host.Content.ActualWidth; }
        }

        public double ActualHeight
        {
            get { return !double.IsNaN(Height) ? Height : Parent != null ? Parent.ActualHeight : Application.Current.Host.Content.ActualHeight; }
        }

        public XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            // Only names that LoadComponent registered on this very element are found, while
            // Silverlight searches the whole namescope from any element in it.
            object element;
            Names.TryGetValue(name, out element);
            return element;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum MessageBoxButton
    {
        OKCancel
    }

    public enum MessageBoxResult
    {
        OK,
        Cancel,
        Yes
    }

    public static class MessageBox
    {
        // The person at the console answers: OK gives OK, anything else or no input Cancel.
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine(caption);
            Console.WriteLine(messageBoxText);
            string answer = Console.ReadLine();
            return answer != null && answer.Trim() == "OK" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Controls
{
    public class ContentControl : FrameworkElement
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value is FrameworkElement)
                    ((FrameworkElement)value).Parent = this;
            }
        }
    }

    public class Grid : FrameworkElement
    {
        public Grid()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // An element that already has a parent is taken again and just gets a new Parent,
            // where Silverlight throws an InvalidOperationException.
            base.InsertItem(index, item);
            if (item is FrameworkElement)
                ((FrameworkElement)item).Parent = owner;
        }
    }

    public class DrawingSurface : FrameworkElement
    {
        // Host-side: what the native game draws through and takes touch input from.
        public object ContentProvider { get; private set; }
        public object ManipulationHandler { get; private set; }

        public void SetContentProvider(object contentProvider)
        {
            ContentProvider = contentProvider;
        }

        public void SetManipulationHandler(object manipulationHandler)
        {
            ManipulationHandler = manipulationHandler;
        }
    }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; } = "";

        public int MaxLength { get; set; }

        public event KeyEventHandler KeyDown;

        public event KeyEventHandler KeyUp;

        public bool Focus()
        {
            FocusManager.FocusedElement = this;
            // Always true in this stub; Silverlight returns false when the element can't take
            // focus.
            return true;
        }

        /// <summary>
        /// Host-side: the person presses a key that types the character given (null for none).
        /// Returns whether KeyDown marked it handled.
        /// </summary>
        public bool Press(Key key, string character = null)
        {
            KeyEventArgs down = new KeyEventArgs(key);
            KeyDown?.Invoke(this, down);
            if (!down.Handled && character != null && (MaxLength == 0 || Text.Length < MaxLength))
                Text += character;
            KeyUp?.Invoke(this, new KeyEventArgs(key));
            return down.Handled;
        }
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        Back,
        Enter,
        Escape,
        A
    }

    [Flags]
    public enum ModifierKeys
    {
        None
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public static class Keyboard
    {
        public static ModifierKeys Modifiers { get { return ModifierKeys.None; } }
    }

    public static class FocusManager
    {
        internal static object FocusedElement;

        public static object GetFocusedElement()
        {
            return FocusedElement;
        }
    }
}

namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        private XmlLanguage(string ietfLanguageTag)
        {
            IetfLanguageTag = ietfLanguageTag;
        }

        public string IetfLanguageTag { get; private set; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            return new XmlLanguage(ietfLanguageTag);
        }
    }
}
