/*
 * Data holder for a group, exposing identifier, name, colour, sort key and two flags as settable
 * properties with no logic of their own.
 */
using System;
using Caltalia.Core.ViewModels;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public class GroupModel : BaseViewModel, IGroupModel
    {

        public string Guid { get; set; }
        public bool IsClass { get; set; }

        public bool IsRelated { get; set; }

        public string Name { get; set; }

        public string PersonalColor { get; set; }

        public string SortKey { get; set; }

        public GroupModel() { }
    }
}
