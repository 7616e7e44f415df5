/*
 * Holds one task's record as settable properties and derives from them the strings and flags the
 * task list displays. Computed properties build the archived title, the mark text and percentage,
 * overdue and "complete but not marked" flags, and status sentences, with user-facing text passed
 * through T() for translation. Nothing is cached: each getter recomputes from the current property
 * values.
 */
using System;
using System.Collections.Generic;
using Caltalia.NET.Resx;
using Caltalia.Core.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Caltalia.NET.Helpers;
using Caltalia.Core.Helpers;
using Caltalia.XF.Pages.CaltaliaWebView;
using Caltalia.XF.ViewModels.CaltaliaWebView;

namespace Caltalia.NET.ViewModels.Tasks
{
    public class TaskModel : BaseViewModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string DisplayTitle
        {
            get
            {
                // An archived task's title gets a bracketed, translated prefix, for example
                // "[Archived] Essay".
                if (Archived)
                    return $"[{"Archived".T()}] {Title}";
                return Title;
            }
        }

        public bool Archived { get; set; }

        public string SetterName { get; set; }
        public string Class { get; set; }

        public DateTime? DueDate { get; set; }
        public bool Complete { get; set; }
        public bool Excused { get; set; }
        public bool FileReceived { get; set; }
        public bool Read { get; set; }

        public string Source { get; set; }

        public bool Marked { get; set; }
        public string MarkGrade { get; set; }
        public double? MarkMark { get; set; }

        public double? MarkOutOf { get; set; }
        public double? AssessmentMarkMax { get; set; }

        public string MarkComment { get; set; }
        public string MarkOutOfText
        {
            get
            {
                // MarkOutOf takes precedence over AssessmentMarkMax, and a missing mark shows as
                // "0". The maximum is formatted with "0", so it is rounded to a whole number. For
                // example, mark 7.5 out of 10 gives "7.5/10". With neither maximum set, the text
                // ends at the slash, as in "7.5/".
                if (MarkOutOf.HasValue)
                    return $"{(MarkMark.HasValue ? MarkMark.ToString() : "0")}/{(MarkOutOf.HasValue ? MarkOutOf.Value.ToString("0") : null)}";
                return $"{(MarkMark.HasValue ? MarkMark.ToString() : "0")}/{(AssessmentMarkMax.HasValue ? AssessmentMarkMax.Value.ToString("0") : null)}";
            }
        }

        public string MarkPercent
        {
            get
            {
                // Returns an empty string unless there is a mark and a maximum, preferring
                // MarkOutOf. The percentage is floored, not rounded: 7 out of 9 is 77.7…, which
                // gives "77%".
                if (MarkMark.HasValue)
                {
                    if (MarkOutOf.HasValue)
                        return Math.Floor((MarkMark.Value * 100) / MarkOutOf.Value).ToString("0") + "%";
                    else if (MarkMark.HasValue)
                    {
                        if (AssessmentMarkMax.HasValue)
                            return Math.Floor((MarkMark.Value * 100) / AssessmentMarkMax.Value).ToString("0") + "%";
                    }
                }
                return "";
            }
        }

        public bool CompleteNotMarked
        {
            // True only for tasks that are complete and neither marked nor excused.
            get { return Complete && !Marked && !Excused; }
        }
        public bool ResponseReceived { get; set; }
        public bool ResubmissionRequested { get; set; }

        public string StudentName { get; set; }
        public string MarkedAsDoneName { get; set; }

        /// <summary>
        /// Only date parts are compared, so a task due today is not yet overdue.
        /// </summary>
        public bool Overdue
        {
            get
            {
                // task is not complete and not excused, and the due date is before today
                return (!Complete && !Excused) && DueDate.HasValue && DueDate.Value.Date < DateTime.Now.Date;
            }
        }

        public string MarkedAsDoneBy
        {
            get { return String.Format("{0} marked this as done".T(), MarkedAsDoneName); }
        }

        public string StudentToResubmit
        {
            get { return String.Format("{0} has been asked to do this again".T(), StudentName); }
        }

        public string MarkedText
        {
            get
            {
                return GetMarkedText();
            }
        }

        private string GetMarkedText()
        {
            // Items are added in a fixed order: mark, grade, feedback. A grade counts only when it
            // is non-empty, but feedback counts whenever MarkComment is not null, even when it is
            // empty. With a mark and a comment, the result is the translated "{StudentName}
            // received a mark and feedback".
            List<string> items = new List<string>();
            if (MarkMark.HasValue)
                items.Add("a mark".T());
            if (!String.IsNullOrEmpty(MarkGrade))
                items.Add("a grade".T());
            if (MarkComment != null)
                items.Add("feedback".T());

            if (items.Count == 0)
                return "";
            if (items.Count == 1)
                return String.Format("{0} received {1}".T(), StudentName, items[0]);
            if (items.Count == 2)
                return String.Format("{0} received {1} and {2}".T(), StudentName, items[0], items[1]);
            if (items.Count == 3)
                return String.Format("{0} received {1}, {2} and {3}".T(), StudentName, items[0], items[1], items[2]);

            return StudentName + " received " + String.Join(", ", items);
        }
    }
}
