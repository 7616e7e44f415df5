// Stand-in for Xamarin.Essentials FeatureNotSupportedException: what a feature the device lacks throws.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }
    }
}
