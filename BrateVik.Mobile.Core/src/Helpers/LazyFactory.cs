/*
 * A named Lazy wrapper: the factory runs on the first Value access and its result is kept, with
 * From inferring T.
 */
using System;

namespace BrateVik.Mobile.Core.Helpers
{
    public class LazyFactory<T> : Lazy<T>
    {
        public LazyFactory(Func<T> factory) : base(factory)
        {
        }
    }

    public static class LazyFactory
    {
        public static LazyFactory<T> From<T>(Func<T> factory) => new LazyFactory<T>(factory);
    }
}
