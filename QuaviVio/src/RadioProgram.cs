/*
 * An immutable schedule entry holding the start, end and title given to the constructor, with one
 * getter each and no setters.
 */
using System;

namespace QuaviVio
{
    public class RadioProgram
    {
        private DateTime startTime;
        private DateTime endTime;
        private string title;

        public RadioProgram(DateTime start, DateTime end, string title)
        {
            this.startTime = start;
            this.endTime = end;
            this.title = title;
        }

        public DateTime getStartTime()
        {
            return this.startTime;
        }

        public DateTime getEndTime()
        {
            return this.endTime;
        }

        public string getTitle()
        {
            return this.title;
        }
    }
}
