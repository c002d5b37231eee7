/*
 * A bindable info row: only Content raises PropertyChanged, on every set even when the value is
 * unchanged, so later changes to Name or Url are not announced. The event starts with an empty
 * delegate, so raising it needs no null check.
 */
using System.ComponentModel;

namespace MyPhone.Model
{
    public class Info : INotifyPropertyChanged
    {
        public string Name { get; set; }

        private string _content;
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                RaisePropertyChanged("Content");
            }
        }

        public string Url { get; set; }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
