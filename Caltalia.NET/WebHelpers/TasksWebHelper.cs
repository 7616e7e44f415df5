/*
 * Declares plain data holders. One pairs a nullable NodaTime Instant with a source string, one
 * wraps a list of TaskId, and TaskId itself carries an id, a modification time and a source.
 * TaskId orders instances newest first, so sorted collections of it list recent changes at the
 * front.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;
using NodaTime;
using Task = System.Threading.Tasks.Task;

namespace Caltalia.NET.WebHelpers
{
    public class GetTaskIdsDtoWithSource
    {
        public Instant? ModifiedAfter { get; set; }
        public string Source { get; set; }
    }

    public class TaskId : IComparable<TaskId>
    {
        public TaskId(string id, DateTime lastModified, string taskSource)
        {
            Id = id;
            LastModified = lastModified;
            TaskSource = taskSource;
        }

        public string Id { get; set; }

        /// <summary>
        /// LastModified can only be set through the constructor, while Id and TaskSource stay
        /// settable. Changing Id or TaskSource on an item held in a sorted collection changes its
        /// position under CompareTo.
        /// </summary>
        public DateTime LastModified { get; }
        public string TaskSource { get; set; }

        /// <summary>
        /// Orders by LastModified descending, because other is compared with this, then by Id and
        /// then by TaskSource, both ascending with invariant culture. For example, at equal times
        /// ids b and a sort as a then b, and an item with a later time sorts before both. other
        /// must not be null, since its LastModified is read directly.
        /// </summary>
        public int CompareTo(TaskId other)
        {
            if (LastModified == other.LastModified)
            {
                if (Id == other.Id)
                {
                    return string.Compare(TaskSource, other.TaskSource, StringComparison.InvariantCulture);
                }

                return string.Compare(Id, other.Id, StringComparison.InvariantCulture);
            }

            return other.LastModified.CompareTo(LastModified);
        }
    }

    public class TaskByAllIdsOptions
    {
        public List<TaskId> Ids { get; set; }
    }
}
