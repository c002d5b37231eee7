/*
 * Holds four strings describing one radio entry; they are set once in the constructor and read
 * back through getters.
 */
using System.IO.IsolatedStorage;
using System.Windows.Controls;

namespace QuaviVio
{
    public class RadioInfo
    {
        private string freq;
        private string description;
        private string uriID;
        private string rid;
        /// <summary>
        /// The arguments come in the order f, u, d, id, so the second becomes uriID and the third
        /// description, not the field order.
        /// </summary>
        public RadioInfo(string f,string u,string d,string id)
        {
            this.freq = f;
            this.description = d;
            this.uriID =  u;
            this.rid = id;
        }
        public string getFreq()
        {
            return this.freq;
        }
        public string getDescription()
        {
            return this.description;
        }
        public string getUriID()
        {
            return this.uriID;
        }
        public string getRID()
        {
            return this.rid;
        }
    }
}
