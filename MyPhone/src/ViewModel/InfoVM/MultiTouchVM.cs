/*
 * Displays the coordinates of up to four simultaneous touch points in four rows. Start subscribes
 * to the per-frame rendering event and Stop unsubscribes, so the two must be paired; calling Start
 * twice attaches the handler twice. On each frame the handler polls TouchPanel and, for every row,
 * either shows the matching touch's position or blanks the row. All row writes go through the
 * dispatcher using a per-iteration copy of the index.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using MyPhone.Resources;
using MyPhone.Model;
using System.Windows.Media;
using System.Collections.ObjectModel;


namespace MyPhone.ViewModel
{
    public class MultiTouchVM : InfoVM
    {       
        protected override ObservableCollection<Model.Info> GetInfos()
        {
            var itemList = new ObservableCollection<Model.Info>();
            itemList.Add(new Model.Info() { Name = AppResources.TouchPoint + "1", Content = " " });
                itemList.Add(new Model.Info() { Name = AppResources.TouchPoint + "2", Content = " " });
                itemList.Add(new Model.Info() { Name = AppResources.TouchPoint + "3", Content = " " });
                itemList.Add(new Model.Info() { Name = AppResources.TouchPoint + "4", Content = " " });
            return itemList;
        }

        public void Start()
        {
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        public void Stop()
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }

        /// <summary>
        /// Runs once per rendered frame and refreshes all four rows from the current touch state.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            TouchCollection touchCollection = TouchPanel.GetState();
            int count = touchCollection.Count;
            // Touches beyond the fourth are ignored because only four rows exist.
            if (count > 4) count = 4;
            for (int i = 0; i < 4; i++)
            {
                // True only for rows that have a matching touch this frame, e.g. with count 2 rows
                // 0 and 1 take this branch.
                if (i <= count - 1)
                {
                    string X = touchCollection[i].Position.X.ToString();
                    string Y = touchCollection[i].Position.Y.ToString();

                    // Pressed or moved touches show their coordinates; released or invalid touches
                    // clear the row.
                    if (touchCollection[i].State == TouchLocationState.Pressed || touchCollection[i].State == TouchLocationState.Moved)
                    {
                        // Copies i so each queued lambda keeps its own index; capturing the loop
                        // variable would let the lambdas see a later value such as 4, past the
                        // last row.
                        int index = i;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Infos[index].Content = string.Format("X：{0}\nY：{1}", X, Y);
                        });
                    }
                    else if (touchCollection[i].State == TouchLocationState.Released || touchCollection[i].State == TouchLocationState.Invalid)
                    {
                        int index = i;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Infos[index].Content = " ";
                        });
                    }
                }
                else
                {
                    // Rows with no matching touch are cleared every frame, e.g. count 2 blanks
                    // rows 2 and 3.
                    int index = i;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Infos[index].Content = " ";
                    });
                }
            }
        }

        
    }
}
