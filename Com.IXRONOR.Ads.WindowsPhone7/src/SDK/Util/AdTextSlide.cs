/*
 * Builds a 480 by 40 grid inside the given parent and swaps two lines of text in it with a
 * vertical slide. The first TextBlock rests in place, and the second starts 40 units lower, past
 * the grid's bottom edge. Every 5 seconds showTimer starts slideTimer. Each slideTimer tick moves
 * both margins 15 units until the second line reaches the top; then the texts are exchanged and
 * the margins reset, so the next slide brings the other line up again. AdTextSlideStart,
 * AdTextSlidePase and AdTextSlideStop drive the timers, and Stop also empties the grid.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.AdLog;
using System.Windows.Threading;


namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    class AdTextSlide
    {
        Thickness firstBlockThick;
        Thickness secondBlockThick;
         DispatcherTimer showTimer = null;
         DispatcherTimer slideTimer = null;

        TextBlock firstBlock = null;
        TextBlock secondBlock = null;
        Grid contentGrid;
        public AdTextSlide(Grid fatherGrid, String firstText, String secondText, bool icon)
        {
            contentGrid = new Grid();
            fatherGrid.Children.Add(contentGrid);
            contentGrid.Width = 480;
            contentGrid.Height = 40;
            Thickness contentGridThick = new Thickness();
            contentGridThick.Left = 0;
            // Places the strip 40 units below the parent's top edge.
            contentGridThick.Top = 40;
            contentGridThick.Right = 0;
            contentGridThick.Bottom = 0;
            contentGrid.Margin = contentGridThick;


            firstBlock = new TextBlock();
            contentGrid.Children.Add(firstBlock);
            firstBlock.FontSize = 18;
            firstBlock.Text = firstText;
            firstBlock.Height = 40;
            firstBlockThick = new Thickness();
            // The first line is bottom-aligned and shifted down 6; SlideTextHandler restores
            // exactly these values after each swap.
            firstBlockThick.Top = 6;
            firstBlockThick.Bottom = -6;

            secondBlock = new TextBlock();
            secondBlock.FontSize = 18;
            contentGrid.Children.Add(secondBlock);
            secondBlock.Text = secondText;
           
            secondBlock.Height = 40;
            secondBlockThick = new Thickness();
            // The second line starts 40 down, one full strip height below the first.
            secondBlockThick.Top = 40;
            secondBlockThick.Bottom = 0;


            secondBlock.VerticalAlignment = VerticalAlignment.Top;
            firstBlock.VerticalAlignment = VerticalAlignment.Bottom;
            // With an icon, the text is indented 80 and narrowed to 370 to leave room on the left;
            // without one, it is indented 15 and 450 wide.
            if(icon)
            {
                firstBlock.Width = 370;
                secondBlock.Width = 370;

                firstBlockThick.Left = 80;
                firstBlockThick.Right = 30;

                 secondBlockThick.Left = 80;
                 secondBlockThick.Right = 30;

            }
            else
            {
                firstBlock.Width = 450 ;
                secondBlock.Width = 450;

                 firstBlockThick.Left = 15;
                firstBlockThick.Right = 30;

                 secondBlockThick.Left = 15;
                 secondBlockThick.Right = 30;

            }


            firstBlock.Margin = firstBlockThick;
            secondBlock.Margin = secondBlockThick;

           InitTimer();

          
        }

        public void AdTextSlideStart()
        {
        
            // Only showTimer starts here, so the first slide begins after its first 5-second tick.
            showTimer.Start();
        }
        public void AdTextSlideStop()
        {
            if (showTimer.IsEnabled)
            {
                showTimer.Stop();
            }
            if (slideTimer.IsEnabled)
            {
                slideTimer.Stop();
            }
            // From here on the instance can't be restarted, since Start and Pase use these timers.
            // The emptied grid stays in the parent's Children; only its text blocks are removed.
            showTimer = null;
            slideTimer = null;
            firstBlock = null;
            secondBlock = null;
            contentGrid.Children.Clear();
            contentGrid = null;

        }

        public void AdTextSlidePase()
        {
            if (showTimer.IsEnabled)
            {
                showTimer.Stop();
            }
            if (slideTimer.IsEnabled)
            {
                slideTimer.Stop();
            }

        }
    
        //初始化Timer
        private void InitTimer()
        {

            slideTimer = new DispatcherTimer();
            // About 30 ticks per second, so a three-tick slide lasts roughly a tenth of a second.
            slideTimer.Interval = TimeSpan.FromSeconds(0.033);
            slideTimer.Tick += new EventHandler(SlideTextHandler);

            showTimer = new DispatcherTimer();
            // Keeps ticking after each slide, so a new slide starts every 5 seconds until paused
            // or stopped.
            showTimer.Interval = TimeSpan.FromSeconds(5);
            showTimer.Tick += new EventHandler(ShowTextHandler);
        }

        //滑动事件
        private void SlideTextHandler(object sender, EventArgs e)
        {
            // The exact comparison holds because Top only takes the values 40, 25 and 10: two
            // moving ticks, then the third tick swaps. Meanwhile the first line's bottom margin
            // goes -6, 9, 24, pushing it upward.
            if (secondBlockThick.Top == 10)
            {
                slideTimer.Stop();

                // The texts are exchanged while the margins jump back. The line that just slid up
                // is now shown by firstBlock in the resting spot, and the old first text waits
                // below for the next slide.
                String temp = firstBlock.Text;

                firstBlock.Visibility = Visibility.Collapsed;

                firstBlockThick.Bottom = -6;
                firstBlockThick.Top = 6;
                firstBlock.Margin = firstBlockThick;

                firstBlock.Text = secondBlock.Text;
                firstBlock.Visibility = Visibility.Visible;

                secondBlock.Visibility = Visibility.Collapsed;
                secondBlockThick.Top = 40;
                secondBlock.Margin = secondBlockThick;

                secondBlock.Text = temp;
                secondBlock.Visibility = Visibility.Visible;

            }
            else
            {
               
                firstBlockThick.Bottom += 15;
                secondBlockThick.Top -= 15;

                firstBlock.Margin = firstBlockThick;
                secondBlock.Margin = secondBlockThick;
            }
        }


        //显示事件
        private void ShowTextHandler(object sender, EventArgs e)
        {
            
            
            // Each 5-second tick only starts the slide; slideTimer stops itself when the swap
            // happens.
            slideTimer.Start();
       }
   }
}
