/*
 * Maps string keys to registrations, each wrapping a factory that creates the implementation type.
 * Register stores or replaces the registration under its key and returns it, so AsSingleton can be
 * chained onto the call. Resolve finds the key under a lock on the dictionary and then asks the
 * registration for an object. A singleton registration caches its first object and returns it on
 * later resolves.
 */
using System;
using System.Collections.Generic;

namespace DorsaTia.AppBase.Patterns
{
    /// <summary>
    /// A keyed registry of factories. Without a key, the full name of the requested type is the key.
    /// </summary>
    public class IocContainer
    {
        private static readonly IocContainer instance = new IocContainer();
        private readonly Dictionary<string, Registration> registrations = new Dictionary<string, Registration>();

        public static IocContainer Instance
        {
            get { return instance; }
        }

        public Registration Register<TInterface, TImplementation>(string key) where TImplementation : TInterface
        {
            // Activator.CreateInstance needs a public parameterless constructor on
            // TImplementation; a missing one surfaces only when the factory runs at resolve time.
            var registration = new Registration(() => Activator.CreateInstance(typeof(TImplementation)));
            lock (this.registrations)
            {
                // The indexer replaces an earlier registration under the same key instead of
                // throwing.
                this.registrations[key] = registration;
            }

            return registration;
        }

        public T Resolve<T>()
        {
            // Finds only registrations made with typeof(T).FullName as their key.
            return this.Resolve<T>(typeof(T).FullName);
        }

        /// <summary>
        /// Throws InvalidOperationException when nothing is registered under the key.
        /// </summary>
        public T Resolve<T>(string key)
        {
            Registration registration;
            lock (this.registrations)
            {
                if (!this.registrations.TryGetValue(key, out registration))
                {
                    throw new InvalidOperationException(string.Format("Nothing is registered for \"{0}\"", key));
                }
            }

            // The factory runs outside the dictionary lock; a registration whose object is not a T
            // throws InvalidCastException here.
            return (T)registration.Resolve();
        }

        public class Registration
        {
            private readonly Func<object> factory;
            private bool singleton;

            internal Registration(Func<object> factory)
            {
                this.factory = factory;
            }

            internal object Instance { get; set; }

            /// <summary>
            /// The first resolve creates the object; later resolves return the same one.
            /// </summary>
            public Registration AsSingleton()
            {
                this.singleton = true;
                return this;
            }

            internal object Resolve()
            {
                lock (this)
                {
                    if (this.Instance != null)
                    {
                        return this.Instance;
                    }

                    var value = this.factory();
                    // Only singletons store the value, so other registrations build a new object
                    // on every call.
                    if (this.singleton)
                    {
                        this.Instance = value;
                    }

                    return value;
                }
            }
        }
    }
}
