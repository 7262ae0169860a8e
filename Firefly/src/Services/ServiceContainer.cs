/*
 * Registers one provider object per exact Type key and hands it back on request. It serves both
 * the IServiceProvider lookup and generic overloads that forward to the Type-based methods.
 */
using System;
using System.Collections.Generic;

namespace Firefly.Services
{
    public class ServiceContainer : Dictionary<Type, Object>, IServiceProvider
    {
        /// <summary>
        /// A second registration for the same type throws instead of replacing the first, so the
        /// old entry must be removed before re-adding.
        /// </summary>
        public void AddService(Type service, Object provider)
        {
            if (this.ContainsKey(service))
            {
                throw new Exception("The service container already has a service provider of type " + service.Name);
            }
            else
            {
                this.Add(service, provider);
            }
        }

        public void AddService<T>(Object provider)
        {
            this.AddService(typeof(T), provider);
        }

        /// <summary>
        /// Matches keys by exact type equality, so a provider registered under a concrete class is
        /// not found through its interface or base type; returns null when nothing matches.
        /// </summary>
        public Object GetService(Type service)
        {
            foreach (Type type in this.Keys)
            {
                if (type == service)
                {
                    return this[type];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns default(T) when nothing is registered, and throws InvalidCastException when the
        /// registered object is not a T.
        /// </summary>
        public T GetService<T>()
        {
            Object o = this.GetService(typeof(T));

            if (o != null)
            {
                return (T)o;
            }

            return default(T);
        }

        /// <summary>
        /// Removing a type that is not registered does nothing.
        /// </summary>
        public void RemoveService(Type service)
        {
            if (this.ContainsKey(service))
            {
                this.Remove(service);
            }
        }

        public void RemoveService<T>()
        {
            this.RemoveService(typeof(T));
        }

        public bool ContainsService(Type service)
        {
            return this.ContainsKey(service);
        }

        public bool ContainsService<T>()
        {
            return this.ContainsService(typeof(T));
        }
    }
}
