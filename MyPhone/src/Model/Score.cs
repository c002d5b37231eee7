/*
 * Holds the four benchmark sub-scores, their combined total, a ranking and a submitted flag, and
 * saves each one in the application's isolated storage settings so the values survive restarts.
 * Every getter returns the stored value when its key exists and falls back to the in-memory field
 * only when the key is absent. Setters scale the raw test result before storing it and raise
 * PropertyChanged for data binding. Total is recomputed only in the CpuFloat setter, from the
 * in-memory fields of this same instance, so CpuInt, Gpu2D and Gpu3D must be set on it before
 * CpuFloat.
 */
using System.IO.IsolatedStorage;
using System.ComponentModel;

namespace MyPhone.Model
{
    public class Score:INotifyPropertyChanged
    {
        private IsolatedStorageSettings _iss = IsolatedStorageSettings.ApplicationSettings;

        private int _cpuInt;
        /// <summary>
        /// The setter keeps half of the raw result, so a raw 2000 is stored as 1000; integer
        /// division drops an odd remainder.
        /// </summary>
        public int CpuInt
        {
            get
            {
                if (_iss.Contains("cpuInt"))
                {
                    return (int)_iss["cpuInt"];
                }
                else
                {
                    return _cpuInt;
                }
            }
            set
            {
                //计算比例并进行缩放，以便小显示
                _cpuInt = value/2;
                _iss["cpuInt"] = _cpuInt;
                RaisePropertyChanged("CpuInt");
            }
        }

        private int _cpuFloat;
        public int CpuFloat
        {
            get
            {
                if (_iss.Contains("cpuFloat"))
                {
                    return (int)_iss["cpuFloat"];
                }
                else
                {
                    return _cpuFloat;
                }
            }
            // The raw result is multiplied by 8 before it is stored. Total then weights both GPU
            // fields by 5 and divides by 12 with integer division: with fields 1000, 2000, 420 and
            // 510, Total is (1000 + 2000 + 2100 + 2550) / 12 = 637.
            set
            {
                _cpuFloat = value * 8;
                _iss["cpuFloat"] = _cpuFloat;
                Total = (_cpuInt + _cpuFloat + _gpu2D * 5 + _gpu3D * 5) / 12;
                RaisePropertyChanged("CpuFloat");
            }
        }

        private int _gpu2D;
        public int Gpu2D
        {
            get
            {
                if (_iss.Contains("gpu2D"))
                {
                    return (int)_iss["gpu2D"];
                }
                else
                {
                    return _gpu2D;
                }
            }
            set
            {
                // The cast truncates any fraction, so a raw 40 becomes 420 and a raw 41 becomes
                // 430 (from 430.5).
                _gpu2D = (int)(value * 10.5);
                _iss["gpu2D"] = _gpu2D;
                RaisePropertyChanged("Gpu2D");
            }
        }

        private int _gpu3D;
        public int Gpu3D
        {
            get
            {
                if (_iss.Contains("gpu3D"))
                {
                    return (int)_iss["gpu3D"];
                }
                else
                {
                    return _gpu3D;
                }
            }
            set
            {
                _gpu3D = value * 51;
                _iss["gpu3D"] = _gpu3D;
                RaisePropertyChanged("Gpu3D");
            }
        }

        private int _total;
        public int Total
        {
            get
            {
                if (_iss.Contains("total"))
                {
                    return (int)_iss["total"];
                }
                else
                {
                    return _total;
                }
            }
            // A new total clears Submitted, so the flag only ever describes the most recent total.
            set
            {
                _total = value;
                _iss["total"] = _total;
                Submitted = false;
                RaisePropertyChanged("Total");
            }
        }

        /// <summary>
        /// Defaults to 0 when nothing is stored; ScoreTopVM.Update writes it from the parsed JSON.
        /// </summary>
        public double Ranking
        {
            get
            {
                if (_iss.Contains("ranking"))
                {
                    return (double)_iss["ranking"];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                _iss["ranking"] = value;
                RaisePropertyChanged("Ranking");
            }
        }

        /// <summary>
        /// Unlike the other properties, it raises no change notification, and it defaults to false.
        /// </summary>
        public bool Submitted
        {
            get
            {
                if(_iss.Contains("submitted"))
                {
                    return (bool)_iss["submitted"];
                }
                else
                {
                    return false;
                }                
            }
            set
            {
                _iss["submitted"] = value;
            }
        }

        /// <summary>
        /// Starts with an empty delegate so RaisePropertyChanged can invoke it without a null check
        /// when nothing has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
