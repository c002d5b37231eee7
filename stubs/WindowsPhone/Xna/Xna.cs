// Stand-in for the Windows Phone-only XNA types (GameTimer, SharedGraphicsDeviceManager, SetSharingMode), over MonoGame; touches the host `set`s.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Carries only TotalTime here, while the phone's GameTimerEventArgs also gives ElapsedTime.
    /// </summary>
    public class GameTimerEventArgs : EventArgs
    {
        public TimeSpan TotalTime { get; private set; }

        public GameTimerEventArgs(TimeSpan totalTime)
        {
            TotalTime = totalTime;
        }
    }

    /// <summary>Raises FrameAction, Update and Draw on the UI thread every UpdateInterval.</summary>
    public sealed class GameTimer
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private readonly Stopwatch clock = new Stopwatch();
        public event EventHandler<EventArgs> FrameAction;
        public event EventHandler<GameTimerEventArgs> Update;
        public event EventHandler<GameTimerEventArgs> Draw;

        public GameTimer()
        {
            UpdateInterval = TimeSpan.FromTicks(333333);
            timer.Tick += Tick;
        }

        public TimeSpan UpdateInterval
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public void Start()
        {
            clock.Start();
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
            clock.Stop();
        }

        private void Tick(object sender, EventArgs e)
        {
            var args = new GameTimerEventArgs(clock.Elapsed);
            if (FrameAction != null) FrameAction(this, EventArgs.Empty);
            if (Update != null) Update(this, args);
            if (Draw != null) Draw(this, args);
            if (Draw != null && SharedGraphicsDeviceManager.Sharing) SharedGraphicsDeviceManager.Current.GraphicsDevice.Present();
        }
    }

    /// <summary>The phone's graphics device (from a hidden MonoGame Game, which also gives TouchPanel its window), opened when the app starts.</summary>
    public class SharedGraphicsDeviceManager : IGraphicsDeviceService, IApplicationService
    {
        private static Game game;
        private static readonly MethodInfo addTouch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
        private static readonly List<int> touching = new List<int>();
        internal static bool Sharing;
        public static SharedGraphicsDeviceManager Current { get; private set; }
        public int PreferredBackBufferWidth { get; set; } = 480;
        public int PreferredBackBufferHeight { get; set; } = 800;
        /// <summary>
        /// None of these four events is raised by this stub, while the phone's manager raises
        /// DeviceCreated once its device exists.
        /// </summary>
        public event EventHandler<EventArgs> DeviceCreated;
        public event EventHandler<EventArgs> DeviceDisposing;
        public event EventHandler<EventArgs> DeviceReset;
        public event EventHandler<EventArgs> DeviceResetting;

        public SharedGraphicsDeviceManager()
        {
            Current = this;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { Open(); return game.GraphicsDevice; }
        }

        public void StartService(ApplicationServiceContext context)
        {
            Open();
        }

        public void StopService()
        {
        }

        private static void Open()
        {
            if (game != null) return;
            game = new Game();
            // The back buffer is always 480 by 800 here, whatever PreferredBackBufferWidth and
            // PreferredBackBufferHeight are set to.
            new GraphicsDeviceManager(game) { PreferredBackBufferWidth = 480, PreferredBackBufferHeight = 800 };
            game.RunOneFrame();
            PhoneHost.SettingChanged += Touch;
        }

        /// <summary>`set touch X,Y X,Y ...`: the fingers now on the screen (none when empty), given to TouchPanel as the phone's touch driver does.</summary>
        private static void Touch(string key, string value)
        {
            if (key != "touch") return;
            List<Vector2> points = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
                .Where(p => p.Length == 2).Select(p => new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToList();
            for (int id = 1, last = Math.Max(points.Count, touching.Count); id <= last; id++)
            {
                bool down = id <= points.Count, was = touching.Contains(id);
                if (down) addTouch.Invoke(null, new object[] { id, was ? TouchLocationState.Moved : TouchLocationState.Pressed, points[id - 1] });
                else if (was) addTouch.Invoke(null, new object[] { id, TouchLocationState.Released, Vector2.Zero });
                if (down && !was) touching.Add(id);
                if (!down) touching.Remove(id);
            }
        }

        /// <summary>No sound device here: OpenAL gets its null output, so the audio API works as on a phone without sound (set before OpenAL loads).</summary>
        [ModuleInitializer]
        internal static void NoSoundDevice()
        {
            if (Environment.GetEnvironmentVariable("ALSOFT_DRIVERS") == null && !Directory.Exists("/dev/snd") && !OperatingSystem.IsWindows()) setenv("ALSOFT_DRIVERS", "null", 1);
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public static class GraphicsDeviceExtensions
    {
        /// <summary>XNA draws to the screen instead of Silverlight while sharing mode is on.</summary>
        public static void SetSharingMode(this GraphicsDevice device, bool enabled)
        {
            // Only records the flag, which makes GameTimer present the device after each Draw, and
            // nothing of Silverlight is switched off.
            SharedGraphicsDeviceManager.Sharing = enabled;
        }
    }
}
