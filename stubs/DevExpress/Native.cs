// Stand-in for small DevExpress WPF helpers: DataAnnotations, Mvvm.Native, DragDrop.Native, Utils. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DependsOnPropertiesAttribute : Attribute
    {
        public DependsOnPropertiesAttribute(params string[] properties)
        {
            Properties = properties;
        }

        public string[] Properties { get; private set; }
    }
}

namespace DevExpress.Mvvm.Native
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList())
                action(item);
        }
    }
}

namespace DevExpress.Xpf.Core.DragDrop.Native
{
    public static class ListExtensions
    {
        /// <summary>Removes the items at these indexes.</summary>
        public static void RemoveMultiple<T>(this IList<T> list, int[] indexes)
        {
            foreach (var index in indexes.Distinct().OrderByDescending(x => x))
                list.RemoveAt(index);
        }
    }
}

namespace DevExpress.Utils
{
    public static class AssemblyHelper
    {
        /// <summary>A pack URI for a resource path of the assembly (or for a path that names its component already).</summary>
        public static Uri GetResourceUri(Assembly assembly, string path)
        {
            var component = path.TrimStart('/');
            if (!component.Contains(";component/"))
                component = assembly.GetName().Name + ";component/" + component;
            return new Uri("pack://application:,,,/" + component);
        }
    }
}
