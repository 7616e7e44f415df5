/*
 * Exposes a settable FilterSet callback that takes no arguments.
 */
using System;

namespace Caltalia.NET.Pages
{
    public interface ITaskFilterPage
    {
        Action FilterSet { get; set; }
    }
}
