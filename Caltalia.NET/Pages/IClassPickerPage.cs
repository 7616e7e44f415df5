/*
 * Takes a class to show and a callback that receives the chosen GroupModel.
 */
using Caltalia.NET.ViewModels;
using System;

namespace Caltalia.NET.Pages
{
    public interface IClassPickerPage
    {
        IGroupModel Class { set; }
        Action<GroupModel> ClassSelectedCallback { get; set; }
    }
}
