/*
 * Describes a group by guid, name, colour and sort key, and whether it is a class or related.
 */
namespace Caltalia.NET.ViewModels
{

    public interface IGroupModel {
        string Guid { get; set; }
        bool IsClass { get; set; }
        bool IsRelated { get; set; }
        string Name { get; set; }
        string PersonalColor { get; set; }
        string SortKey { get; set; }
    }
}
