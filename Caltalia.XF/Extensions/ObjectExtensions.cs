/*
 * Runs an action on an object and returns it, enabling fluent chains.
 */
using System;
using Xamarin.Forms;




namespace Caltalia.XF.Extensions { 
public static class ObjectExtensions {

    public static TEntity With<TEntity>(this TEntity d, Action<TEntity> action) {
        action(d);
        return d;
    }

}
}
