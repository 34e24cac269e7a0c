// Stands in for the Silverlight application model of Windows Phone 8: Application, its host, LoadComponent and the UI thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void RaiseUnhandledException(Exception exception)
        {
            UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs(exception));
        }

        /// <summary>
        /// Builds the XAML that "/Assembly;component/File.xaml" names onto the component: the root
        /// element is the component itself.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Build(ReadXaml(Assembly.Load(parts[0]), parts[1]), component, component);
        }

        // The XAML embedded in the assembly under that name, or null when there is none.
        internal static XElement ReadXaml(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        private static void Build(XElement element, object target, object component)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                EventInfo eventInfo = target.GetType().GetEvent(attribute.Name.LocalName);
                PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);

                if (attribute.Name == Xaml + "Name")
                {
                    ((FrameworkElement)component).Names[attribute.Value] = target;
                }
                else if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                {
                    // xmlns, x:Class and x:Key
                }
                else if (eventInfo != null)
                {
                    // The handler is the component's method of that name, private ones too.
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, attribute.Value));
                }
                else if (property != null)
                {
                    // An attribute naming neither an event nor a property is skipped, and a markup
                    // extension such as {StaticResource} is not resolved; Silverlight's XAML
                    // parser resolves the extension and rejects the unknown attribute.
                    property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
            }

            foreach (XElement child in element.Elements())
            {
                // Property elements here only fill lists or dictionaries, and plain children only
                // go to a Grid's Children or a ContentControl's Content; Silverlight also sets
                // single-valued property elements and uses each type's content property.
                if (child.Name.LocalName.Contains('.'))
                {
                    // A property element fills the list or the dictionary that it names.
                    object collection = target.GetType().GetProperty(child.Name.LocalName.Split('.')[1]).GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        XAttribute key = item.Attribute(Xaml + "Key");
                        if (key != null)
                            ((IDictionary)collection).Add(key.Value, Create(item, component));
                        else
                            ((IList)collection).Add(Create(item, component));
                    }
                }
                else if (target is Grid)
                {
                    ((Grid)target).Children.Add((UIElement)Create(child, component));
                }
                else
                {
                    ((ContentControl)target).Content = (UIElement)Create(child, component);
                }
            }
        }

        private static object Create(XElement element, object component)
        {
            Type type;
            if (element.Name.Namespace == Presentation)
            {
                // Only types in the System.Windows.Controls namespace of this assembly are found
                // here, while Silverlight's presentation namespace also covers others such as
                // System.Windows.Shapes.
                type = typeof(Grid).Assembly.GetType("System.Windows.Controls." + element.Name.LocalName, true);
            }
            else
            {
                // clr-namespace:N;assembly=A, or clr-namespace:N in the component's own assembly
                string[] parts = element.Name.NamespaceName.Substring("clr-namespace:".Length).Split(";assembly=");
                Assembly assembly = parts.Length > 1 ? Assembly.Load(parts[1]) : component.GetType().Assembly;
                type = assembly.GetType(parts[0] + "." + element.Name.LocalName, true);
            }

            object created = Activator.CreateInstance(type);
            Build(element, created, component);
            return created;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();

        public Content Content { get; } = new Content();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Content
    {
        // Host-side: the screen in logical pixels and its scale in percent, as the phone sets them.
        public double ActualWidth { get; set; } = 480;
        public double ActualHeight { get; set; } = 800;
        public int ScaleFactor { get; set; } = 100;
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// One background UI thread that runs what is queued, in order; an exception in queued work
    /// goes to Application.Current.UnhandledException.
    /// </summary>
    public sealed class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        internal Dispatcher()
        {
            new Thread(Run) { IsBackground = true, Name = "UI" }.Start();
        }

        public void BeginInvoke(Action work)
        {
            queue.Add(work);
        }

        private void Run()
        {
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // Handled is never read, so work keeps running after any exception, whereas on
                    // the phone an exception left unhandled there ends the app.
                    Application.Current.RaiseUnhandledException(e);
                }
            }
        }
    }
}
