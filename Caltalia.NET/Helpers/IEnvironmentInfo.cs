/*
 * Reports device facts (platform, idiom, display info and app display size) and app facts: build,
 * name, package name, version as an object and a string, and a properties dictionary.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public interface IEnvironmentInfo
    {
        string DeviceRuntimePlatform { get; }
        TargetIdiom DeviceIdiom { get; }
        DisplayInfo DeviceDisplayInfo { get; }
        Size AppDisplaySize { get; }

        string AppBuildString { get; }
        string AppName { get; }
        string AppPackageName { get; }
        Version AppVersion { get; }
        string AppVersionString { get; }
        IDictionary<string, object> AppProperties { get; }
    }
}
