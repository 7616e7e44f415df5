/*
 * Defines four task orders, by due date or set date in either direction, and a page that gets the
 * current order and a setter callback.
 */
using System;

namespace Caltalia.NET.Pages
{
    public enum TaskSortOrder
    {
        DueDateAscending,
        DueDateDescending,
        SetDateAscending,
        SetDateDescending
    }

    public interface ITaskSortOrderPage
    {
        void SetSortOrder(TaskSortOrder sortOrder, Action<TaskSortOrder> setSortOrder);
    }
}
