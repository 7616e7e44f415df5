/*
 * Lists release states for a task response: unreleased, pending, released and failed.
 */
namespace Caltalia.NET.Helpers.TaskStatus
{
    public enum TaskResponseReleaseState
    {
        Unreleased,
        Pending,
        Released,
        Failed
    }
}
