using System;
using System.Globalization;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Timetable
{
    /// <summary>
    /// One lesson of a planner day, with the colour of its class.
    /// </summary>
    public class ClassModel
    {
        /// <summary>
        /// The guid of the class the lesson is for; class preferences are matched on it.
        /// </summary>
        public string ClassGuid { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string ChairPerson { get; set; }
        public string Location { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// Start and end in the device's short time format, e.g. "09:00 - 10:00".
        /// </summary>
        public string Time
        {
            get
            {
                var pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                return Start.ToString(pattern) + " - " + End.ToString(pattern);
            }
        }
    }
}
