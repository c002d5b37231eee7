/*
 * Runs a timed 3D drawing benchmark on the XNA graphics device shared with the page and records
 * its score. Arriving at the page switches the device into sharing mode, builds the sprite batch,
 * cube helper and overlay texture, and starts a 10 ms game timer whose Draw callback does all the
 * work. Each draw clears the screen, counts frames against a stopwatch, renders a growing grid of
 * rotating coloured cubes and centres the overlay image. After ten seconds the score is stored,
 * Cancel releases the device state, and the app moves on to the CPU integer test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using MyPhone.ViewModel;
using MyPhone.Capability;
using Microsoft.Phone.Info;
using JeffWilcox.Utilities.Silverlight;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;


namespace MyPhone.ViewTest
{
    public partial class Gpu3DTest : PageBase
    {
        GameTimer _timer = null;

        Stopwatch _stopwatch = new Stopwatch();

        PolygonHelper _sprite;

        SpriteBatch _spriteBatch;
        ContentManager _contentManager;
        Texture2D _text;

        /// <summary>
        /// 100 random colours picked once per page instance; cubes use them by index modulo 100, so
        /// cube 0 and cube 100 share a colour.
        /// </summary>
        List<Color> _colors = null;

        int _renderCount = 0;
        int _frameCount = 0;

        public Gpu3DTest()
        {
            InitializeComponent();

            _contentManager = ((App)Application.Current).Content;

            _timer = new GameTimer();
            _timer.UpdateInterval = TimeSpan.FromMilliseconds(10);
            _timer.Update += OnUpdate;
            _timer.Draw += OnDraw;

            _colors = new List<Color>();
            for (int i = 0; i < 100; i++)
            {
                _colors.Add(new Color(Global.Random.Next(0, 256), Global.Random.Next(0, 256), Global.Random.Next(0, 256)));
            }

            // The back buffer follows the page's laid-out size, but only positive sizes are
            // applied, so the zero size before the first layout is ignored.
            base.LayoutUpdated += new EventHandler(GpuTest_LayoutUpdated);
        }

        void GpuTest_LayoutUpdated(object sender, EventArgs e)
        {
            if (base.ActualWidth > 0 && base.ActualHeight > 0)
            {
                Microsoft.Xna.Framework.SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth = (int)base.ActualWidth;
                Microsoft.Xna.Framework.SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight = (int)base.ActualHeight;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            GC.Collect();
            // When this app did not start the navigation here, for example on resume, the user is
            // sent to the results page, where step=2 removes three back-stack entries.
            if (!e.IsNavigationInitiator)
            {
                MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml?step=2", UriKind.Relative));
            }

            // Sharing mode must be on before the sprite batch is created and the device draws;
            // Cancel turns it off again.
            Microsoft.Xna.Framework.SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(true);
            _spriteBatch = new SpriteBatch(Microsoft.Xna.Framework.SharedGraphicsDeviceManager.Current.GraphicsDevice);

            _sprite = new PolygonHelper(Cube.Corners, Cube.Faces, Color.Red);

            _text = _contentManager.Load<Texture2D>("Image/3D");

            _timer.Start();

            base.OnNavigatedTo(e);
        }

        void OnUpdate(object sender, GameTimerEventArgs e)
        {
        }

        void OnDraw(object sender, GameTimerEventArgs e)
        {
            var device = Microsoft.Xna.Framework.SharedGraphicsDeviceManager.Current.GraphicsDevice;
            device.Clear(Color.Black);

            // The first drawn frame only starts the clock, so frames are counted from that
            // reference.
            if (!_stopwatch.IsRunning)
            {
                _stopwatch.Start();
                _frameCount = 0;
            }
            else
            {
                _frameCount++;
                long elapsed = _stopwatch.ElapsedMilliseconds;
                // The score is frames per ten seconds: 612 frames in 10200 ms gives 612 * 10000 /
                // 10200 = 600.
                if (elapsed > 10 * 1000)
                {
                    ScoreVM.Score.Gpu3D = (int)(_frameCount * 10000f / elapsed);
                    // Cancel stops the timer before the page is left, and the return skips drawing
                    // with the sprite batch it has just disposed.
                    Cancel();

                    MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/CpuIntTest.xaml", UriKind.Relative));

                    return;
                }
            }

            // The load grows by 41 cubes per frame until it reaches Gpu.Sprite3DCount and may pass
            // it by up to 40; with a limit of 100 the counts run 41, 82, 123 and then stay.
            if (_renderCount < Gpu.Sprite3DCount)
                _renderCount += 41;

            for (int i = 0; i < _renderCount; i++)
            {
                // Cubes form a grid 21 wide: i % 21 is the column and i / 21 the row, and the
                // camera target moves one unit per step from x = -10 to 10 and upward from y =
                // -20. Cube 22 is column 1, row 1, target (-9, -19, 0).
                var view = Matrix.CreateLookAt(new Vector3(0f, 0f, 50f), new Vector3(-10f + 1f * (i % 21), -20f + 1f * (i / 21) , 0f), Vector3.Up);
                var proj = Matrix.CreatePerspectiveFieldOfView(0.85f, 0.6f, 0.01f, 1000f);

                Vector3 axis = new Vector3(-0.5f, 1f, -0.5f);
                axis.Normalize();

                _sprite.Color = _colors[i % 100];
                // The angle is total run time times a random factor from 1 to 9, drawn anew for
                // every cube on every frame, so rotation speed jitters.
                _sprite.World = Matrix.CreateFromQuaternion(Quaternion.CreateFromAxisAngle(axis, (float)e.TotalTime.TotalSeconds * Global.Random.Next(1,10)));
                _sprite.Draw(view, proj);
            }

            _spriteBatch.Begin();
            _spriteBatch.Draw(_text, new Microsoft.Xna.Framework.Vector2((float)(((int)ActualWidth - _text.Width) / 2), (float)(((int)ActualHeight - _text.Height) / 2)), Color.White);
            _spriteBatch.End();
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml?step=2", UriKind.Relative));
            // Cancelling the default back action sends the user to the results page instead of the
            // previous page.
            e.Cancel = true;
        }

        protected override void Cancel()
        {
            // Undoes the setup from OnNavigatedTo; the counters are zeroed so a later run ramps up
            // from no cubes.
            Microsoft.Xna.Framework.SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(false);

            _timer.Stop();
            _spriteBatch.Dispose();
            _stopwatch.Stop();

            _frameCount = 0;
            _renderCount = 0;

            GC.Collect();
        }
    }
}
