/*
 * Holds a score list for binding: assigning a new Items list raises PropertyChanged, but adding to
 * the current List does not, since List raises no change events. ItemsJson raises nothing when
 * set, and the empty starting delegate makes raising safe without subscribers.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MyPhone.Model
{
    public class ScoreTops : INotifyPropertyChanged
    {
        private List<ScoreTop> _items = new List<ScoreTop>();
        public List<ScoreTop> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        //服务器返回的 json，"" 表示还没有取过
        public string ItemsJson { get; set; } = "";

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
