// Stand-in for MvvmCross (not served here): the IoC container behind Mvx.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static readonly Dictionary<Type, Func<object>> Resolvers = new Dictionary<Type, Func<object>>();

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Register(typeof(TInterface), () => instance);
        }

        /// <summary>Lazy singleton: the factory runs on the first resolve.</summary>
        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Register(typeof(TInterface), Once(() => constructor()));
        }

        public static T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public static object Resolve(Type type)
        {
            object resolved;
            if (!TryResolve(type, out resolved))
                throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);
            return resolved;
        }

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            object value;
            var found = TryResolve(typeof(T), out value);
            resolved = value as T;
            return found;
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        /// <summary>Uses the public constructor with the most parameters that are all registered.</summary>
        public static object IocConstruct(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                var i = 0;
                while (i < parameters.Length && TryResolve(parameters[i].ParameterType, out arguments[i]))
                    i++;
                if (i < parameters.Length)
                    continue;
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
            throw new MvxIoCResolveException("Failed to construct " + type.FullName + ": no constructor has all its parameters registered");
        }

        internal static void Register(Type type, Func<object> resolver)
        {
            lock (Resolvers)
                Resolvers[type] = resolver;
        }

        internal static Func<object> Once(Func<object> create)
        {
            object made = null;
            var done = false;
            var gate = new object();
            return () =>
            {
                lock (gate)
                {
                    if (!done)
                    {
                        made = create();
                        done = true;
                    }
                    return made;
                }
            };
        }

        private static bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (Resolvers)
                Resolvers.TryGetValue(type, out resolver);
            resolved = resolver?.Invoke();
            return resolver != null;
        }
    }
}
