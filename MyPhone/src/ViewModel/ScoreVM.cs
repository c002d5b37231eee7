/*
 * Gives shared access to a single Score instance that is created the first time the static
 * property is read.
 */
using System.Windows;
using MyPhone.Common;
using MyPhone.Resources;
using Microsoft.Phone.Tasks;
using MyPhone.Model;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Threading;

namespace MyPhone.ViewModel
{
    public class ScoreVM
    {
        private static Score _score;
        public static Score Score
        {
            get
            {
                // Created lazily on first access; every later read returns the same instance.
                if (_score == null)
                {
                    _score = new Score();
                }
                return _score;
            }
        }
    }
}
