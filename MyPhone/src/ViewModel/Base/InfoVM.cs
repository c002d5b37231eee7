/*
 * Lazily builds an item list once per instance: the first read of Infos calls the subclass's
 * GetInfos, and every later read returns that same collection.
 */
using System.Collections.ObjectModel;
using MyPhone.Model;

namespace MyPhone.ViewModel
{
    public abstract class InfoVM
    {
        protected abstract ObservableCollection<Info> GetInfos();
        private ObservableCollection<Info> _infos;
        public ObservableCollection<Info> Infos
        {
            get
            {
                if (_infos == null)
                {
                    _infos = GetInfos();
                }
                return _infos;
            }
        }
    }
}
