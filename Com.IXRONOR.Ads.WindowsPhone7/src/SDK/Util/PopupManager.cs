/*
 * Extension method that closes a popup from inside its content. It climbs exactly three Grid
 * parents and, if the next parent is a PopupCotainer, calls its Close.
 */
using System.Windows;
using System.Windows.Controls;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    public static class PopupManager
    {
        /// <summary>
        /// For content hosted in any other layout, one of the checks fails and the call changes
        /// nothing.
        /// </summary>
        public static void CloseMeAsPopup(this FrameworkElement popupContent)
        {
            Grid _gridParent = popupContent.Parent as Grid;
            if (_gridParent != null)
            {
                Grid _gridGrandParent = _gridParent.Parent as Grid;
                if (_gridGrandParent != null)
                {
                    Grid _gridGreatGrandParent = _gridGrandParent.Parent as Grid;
                    if (_gridGreatGrandParent != null)
                    {
                        PopupCotainer _popupContainer = _gridGreatGrandParent.Parent as PopupCotainer;
                        if (_popupContainer != null)
                        {
                            //it is a popuped ControlER.
                            _popupContainer.Close();
                        }
                    }
                }
            }

        }
    }
}
