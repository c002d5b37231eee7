/*
 * Small helpers shared by the UI: three map a bool to one of two localized resource strings, one
 * formats bytes as hex, and an extension method finds a named element in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace MyPhone.Common
{
    public static class Helper
    {
        public static string ConvertStatus(bool status)
        {
            if (status)
            {
                return MyPhone.Resources.AppResources.Support;
            }
            else
            {
                return MyPhone.Resources.AppResources.NotSupport;
            }
        }
        public static string ConvertOnOffStatus(bool status)
        {
            if (status)
            {
                return MyPhone.Resources.AppResources.On;
            }
            else
            {
                return MyPhone.Resources.AppResources.Off;
            }
        }
        public static string ConvertAvailableStatus(bool status)
        {
            if (status)
            {
                return MyPhone.Resources.AppResources.Available;
            }
            else
            {
                return MyPhone.Resources.AppResources.Unavailable;
            }
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits with no separator, e.g. {0x0A, 0xFF} gives
        /// "0AFF"; null or empty input gives an empty string.
        /// </summary>
        public static string ByteToHexStr(byte[] bytes)  
        {  
           string returnStr = "";  
           if (bytes != null)  
           {  
               for (int i = 0; i < bytes.Length; i++)  
               {  
                   returnStr += bytes[i].ToString("X2");  
               }  
           }  
           return returnStr;  
        }  

        /// <summary>
        /// Depth-first search: each child is checked by type and Name, and if it does not match,
        /// its subtree is searched before the next sibling. Returns the first match, or null when
        /// none exists.
        /// </summary>
        public static T GetVisualChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                DependencyObject v = VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null || child.Name != name)
                {
                    child = GetVisualChild<T>(v, name);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }
}
