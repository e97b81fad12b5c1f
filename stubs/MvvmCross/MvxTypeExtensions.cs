// Stand-in for MvvmCross (not served here): bulk registration of creatable types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.IoC
{
    public static class MvxTypeExtensions
    {
        /// <summary>Types that fail to load (their assemblies are absent) are skipped.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
        {
            return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
        }

        /// <summary>Pairs each type with all the interfaces it implements.</summary>
        public static IEnumerable<KeyValuePair<Type, Type[]>> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new KeyValuePair<Type, Type[]>(t, t.GetInterfaces()));
        }

        /// <summary>One lazily built instance per type, shared by all its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<KeyValuePair<Type, Type[]>> registrations)
        {
            foreach (var registration in registrations)
            {
                var implementation = registration.Key;
                var instance = Mvx.Once(() => Mvx.IocConstruct(implementation));
                foreach (var service in registration.Value)
                    Mvx.Register(service, instance);
            }
        }
    }
}
