// Stand-in for System.Windows.Application and its host (Silverlight for Windows Phone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Stream, string> ResourceNames = new System.Runtime.CompilerServices.ConditionalWeakTable<Stream, string>();

        public Application()
        {
            Current = this;
            foreach (KeyValuePair<object, object> t in XamlLoader.Theme) Resources[t.Key] = t.Value;
            System.Net.PhoneNetwork.Install();
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>Reads a file built into the app: "path" or "/Assembly;component/path".</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // The path is looked up as a manifest resource name in loaded assemblies, where
            // Silverlight reads content and resource files from the application package.
            string path = uriResource.OriginalString.TrimStart('/');
            var assemblies = new List<Assembly>();
            int sep = path.IndexOf(";component/", StringComparison.Ordinal);
            if (sep >= 0)
            {
                assemblies.Add(Assembly.Load(path.Substring(0, sep)));
                path = path.Substring(sep + ";component/".Length);
            }
            if (Current != null) assemblies.Add(Current.GetType().Assembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly a in assemblies)
            {
                if (a.IsDynamic) continue;
                Stream s = a.GetManifestResourceStream(path);
                if (s != null) ResourceNames.AddOrUpdate(s, path);
                if (s != null) return new StreamResourceInfo(s, path.EndsWith(".png") ? "image/png" : path.EndsWith(".jpg") ? "image/jpeg" : "");
            }
            return null;
        }

        internal bool RaiseUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e, false);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }

        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext
    {
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
        public Content Content { get; } = new Content();
    }

    public class Settings
    {
        /// <summary>
        /// These flags are only stored here and turn on no diagnostics, unlike the Silverlight
        /// host.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
        public bool EnableRedrawRegions { get; set; }
        public bool EnableCacheVisualization { get; set; }
    }

    public class Content
    {
        /// <summary>
        /// The size is fixed in this stub, where Silverlight's host reports the current size of the
        /// content.
        /// </summary>
        public double ActualHeight { get { return 800; } }
        public double ActualWidth { get { return 480; } }
    }
}
