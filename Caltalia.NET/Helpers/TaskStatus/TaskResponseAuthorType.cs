/*
 * Tells whether a task response's author is a student or a teacher.
 */
namespace Caltalia.NET.Helpers.TaskStatus
{
    public enum TaskResponseAuthorType
    {
        Student,
        Teacher
    }
}
