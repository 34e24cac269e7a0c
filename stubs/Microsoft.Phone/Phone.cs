// Stands in for the Windows Phone 8 phone APIs: lifetime service, tiles, device properties, licence, store task and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        // The first one the running app created (App.xaml creates it).
        public static PhoneApplicationService Current
        {
            get { return Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().FirstOrDefault(); }
        }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        // Host-side: the phone raises these as the app starts, returns, leaves and closes.
        public void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        public void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        public void RaiseDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        public void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ShellTile
    {
        private static readonly List<ShellTile> activeTiles = new List<ShellTile>();

        private ShellTile(Uri navigationUri, ShellTileData data, bool supportsWideTile)
        {
            NavigationUri = navigationUri;
            Data = data;
            SupportsWideTile = supportsWideTile;
        }

        // The tiles pinned to the Start screen
        public static IEnumerable<ShellTile> ActiveTiles { get { return activeTiles; } }

        public Uri NavigationUri { get; private set; }

        // Host-side: what the Start screen shows of the tile.
        public ShellTileData Data { get; private set; }
        public bool SupportsWideTile { get; private set; }

        public static void Create(Uri navigationUri, ShellTileData initialData, bool supportsWideTile)
        {
            activeTiles.Add(new ShellTile(navigationUri, initialData, supportsWideTile));
        }

        // Sets only what data holds and keeps the rest.
        public void Update(ShellTileData data)
        {
            foreach (PropertyInfo property in data.GetType().GetProperties())
            {
                object value = property.GetValue(data);
                if (value != null)
                    property.SetValue(Data, value);
            }
        }

        // Host-side: the person unpins the tile.
        public void Delete()
        {
            activeTiles.Remove(this);
        }
    }

    public abstract class ShellTileData
    {
    }

    public class FlipTileData : ShellTileData
    {
        public string BackContent { get; set; }
        public string WideBackContent { get; set; }
        public Uri SmallBackgroundImage { get; set; }
        public Uri BackgroundImage { get; set; }
        public Uri WideBackgroundImage { get; set; }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // A name the phone doesn't hold throws, as on phones before 8.10.
        public static object GetValue(string propertyName)
        {
            object value;
            if (!values.TryGetValue(propertyName, out value))
                throw new ArgumentOutOfRangeException(propertyName);
            return value;
        }

        // Host-side: what the phone holds.
        public static void SetValue(string propertyName, object value)
        {
            values[propertyName] = value;
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // Host-side: the app is unpaid; only a test's own call may make it a full licence.
        public static bool Trial { get; set; } = true;

        public bool IsTrial()
        {
            return Trial;
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceDetailTask
    {
        // Host-side: how often the store page was opened.
        public static int TimesShown { get; private set; }

        public void Show()
        {
            TimesShown++;
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Settings kept in one file in the app's isolated-storage folder beside the app, read back at
    /// first use; values keep their type.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "IsolatedStore", "ApplicationSettings.xml");
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            if (File.Exists(FilePath))
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    values = (Dictionary<string, object>)Serializer.ReadObject(stream);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
            {
                Serializer.WriteObject(stream, values);
            }
        }
    }
}
