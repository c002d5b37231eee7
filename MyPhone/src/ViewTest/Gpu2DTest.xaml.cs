/*
 * Measures 2D drawing speed by switching the page into XNA shared graphics mode and drawing a
 * growing batch of randomly coloured, rotated and scaled sprites on each GameTimer draw. The first
 * draw starts a stopwatch. Once more than ten seconds have passed, the frame count is turned into
 * a score and stored, and the page moves on to the 3D test. OnNavigatedTo must run before any
 * drawing, because it creates the SpriteBatch and loads the textures. Cancel undoes that setup
 * when the test ends or the page is left.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyPhone.Capability;
using System.Diagnostics;
using MyPhone.ViewModel;
using System.IO.IsolatedStorage;

namespace MyPhone.ViewTest
{
    public partial class Gpu2DTest : PageBase
    {
        private Stopwatch _stopwatch = new Stopwatch();

        private GameTimer _timer;

        private SpriteBatch _spriteBatch;

        private ContentManager _contentManager;

        private Texture2D _sprite;

        private Texture2D _text;

        private int _renderCount;

        private int _frameCount;

        public Gpu2DTest()
        {
            InitializeComponent();
            _contentManager = (Application.Current as App).Content;
            _timer = new GameTimer();
            // OnUpdate does nothing, so all measuring happens in OnDraw.
            _timer.UpdateInterval = TimeSpan.FromMilliseconds(10);
            _timer.Update += OnUpdate;
            _timer.Draw += OnDraw;
            base.LayoutUpdated += new EventHandler(GpuTest_LayoutUpdated);
        }

        void GpuTest_LayoutUpdated(object sender, EventArgs e)
        {
            // Layout can report a zero size before the page is measured, so the back buffer is
            // sized to the page only once both dimensions are known.
            if (this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth = (int)this.ActualWidth;
                SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight = (int)this.ActualHeight;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            GC.Collect();
            base.OnNavigatedTo(e);
            //在进行此类跳转之前如果跳转了其它页面，就会出现异常，因为it's pushed onto the page stack as well。
            if (!e.IsNavigationInitiator)
            {
                //Back Navigation : Kill this page and go back where you were.
                MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml?step=1", UriKind.Relative));
            }
            // Sharing mode hands rendering over to XNA; Cancel switches it back off.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(true);
            _spriteBatch = new SpriteBatch(SharedGraphicsDeviceManager.Current.GraphicsDevice);
            _sprite = _contentManager.Load<Texture2D>("Image/WhiteRectangle");
            _text = _contentManager.Load<Texture2D>("Image/2D");
            _timer.Start();
        }

        private void OnUpdate(object sender, GameTimerEventArgs e)
        {
        }

        private void OnDraw(object sender, GameTimerEventArgs e)
        {
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
            if (!_stopwatch.IsRunning)
            {
                _stopwatch.Start();
                _frameCount = 0;
            }
            else
            {
                _frameCount++;
                long milliseconds = _stopwatch.ElapsedMilliseconds;
                if (milliseconds > 10000)
                {
                    // The result is frames per ten seconds: 300 frames over 10050 ms gives 300 *
                    // 10000 / 10050 = 298, which the Gpu2D setter stores as 3129.
                    ScoreVM.Score.Gpu2D = (int)(_frameCount * 10000f / milliseconds);         
                    // Cancel stops the timer and disposes the sprite batch before the next page
                    // loads; the return then skips drawing with that disposed batch.
                    Cancel();
                    MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/Gpu3DTest.xaml", UriKind.Relative));
                    return;
                }
            }

            //平滑增加
            if (_renderCount < Gpu.Sprite2DCount)
            {
                // The batch grows by 192 sprites (two rows) per frame until it reaches
                // Gpu.Sprite2DCount, and the last step can overshoot by up to 191.
                _renderCount += 192;
            }

            _spriteBatch.Begin();
            for (int i = 0; i < _renderCount; i++)
            {
                // Sprites are laid out 96 per row on a 5-pixel grid: i = 100 gives row 1, x = 500
                // - 480 = 20 and y = 5. Each sprite gets a random colour, a random rotation and a
                // scale from 0 up to 1.
                _spriteBatch.Draw(_sprite, new Microsoft.Xna.Framework.Vector2(i * 5 - i / 96 * 480, (i / 96) * 5), null, new Microsoft.Xna.Framework.Color(Global.Random.Next(0, 256), Global.Random.Next(0, 256), Global.Random.Next(0, 256)), Global.Random.Next(0, 360), Microsoft.Xna.Framework.Vector2.Zero, (float)Global.Random.NextDouble(), SpriteEffects.None, 1);
            }
            // The label texture is centred using integer arithmetic on the page size.
            _spriteBatch.Draw(_text, new Microsoft.Xna.Framework.Vector2((float)(((int)ActualWidth - _text.Width) / 2), (float)(((int)ActualHeight - _text.Height) / 2)), Microsoft.Xna.Framework.Color.White);
            _spriteBatch.End();

        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml?step=1", UriKind.Relative));
            e.Cancel = true;
        }

        /// <summary>
        /// The frame and sprite counts are set back to zero so that a later start grows the batch
        /// from nothing again.
        /// </summary>
        protected override void Cancel()
        {
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(false);
            _timer.Stop();
            _spriteBatch.Dispose();
            _stopwatch.Stop();
            _frameCount = 0;
            _renderCount = 0;
            GC.Collect();
        }
    }
}
