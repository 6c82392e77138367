// Stand-in for Prism's DryIoc container (not the real library): a small container with
// constructor injection (non-public constructors too), singletons, instances, factories and
// Func<T> parameters. An unregistered concrete class asked for by name is made anew each time;
// constructor parameters must be registered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Ioc
{
    public class Container : IContainerRegistry, IContainerProvider
    {
        private readonly object gate = new object();
        private readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();

        public IContainerRegistry Register(Type from, Type to)
        {
            return Add(from, new Registration { ImplementationType = to });
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            return Add(type, new Registration { Instance = instance, HasInstance = true });
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            return Add(from, new Registration { ImplementationType = to, IsSingleton = true });
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<object> factory)
        {
            return Add(type, new Registration { Factory = factory, IsSingleton = true });
        }

        public object Resolve(Type type)
        {
            return Resolve(type, Array.Empty<(Type, object)>());
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            foreach (var parameter in parameters)
            {
                if (parameter.Type == type)
                {
                    return parameter.Instance;
                }
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>))
            {
                var resultType = type.GetGenericArguments()[0];
                var call = System.Linq.Expressions.Expression.Call(
                    System.Linq.Expressions.Expression.Constant(this),
                    typeof(Container).GetMethod(nameof(Resolve), new[] { typeof(Type) }),
                    System.Linq.Expressions.Expression.Constant(resultType));
                return System.Linq.Expressions.Expression.Lambda(type, System.Linq.Expressions.Expression.Convert(call, resultType)).Compile();
            }

            Registration registration;
            lock (gate)
            {
                registrations.TryGetValue(type, out registration);
            }
            if (registration == null)
            {
                if (type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
                {
                    throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
                }
                return Construct(type, parameters);
            }
            if (registration.HasInstance)
            {
                return registration.Instance;
            }
            if (!registration.IsSingleton)
            {
                return Construct(registration.ImplementationType, parameters);
            }
            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    registration.Instance = registration.Factory != null ? registration.Factory() : Construct(registration.ImplementationType, parameters);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private IContainerRegistry Add(Type type, Registration registration)
        {
            lock (gate)
            {
                registrations[type] = registration;
            }
            return this;
        }

        private bool CanResolve(Type type, (Type Type, object Instance)[] parameters)
        {
            lock (gate)
            {
                // An unregistered concrete class counts as unresolvable here, so a constructor
                // needing one is passed over. Prism's DryIoc setup, by contrast, makes such
                // classes on demand for parameters too.
                return parameters.Any(p => p.Type == type) || registrations.ContainsKey(type)
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>));
            }
        }

        /// <summary>
        /// Uses the constructor with the most parameters that can all be resolved.
        /// </summary>
        private object Construct(Type type, (Type Type, object Instance)[] parameters)
        {
            var constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType, parameters)));
            if (constructor == null)
            {
                throw new InvalidOperationException($"No constructor of {type.FullName} can be resolved.");
            }
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, parameters)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private class Registration
        {
            public Func<object> Factory { get; set; }

            public bool HasInstance { get; set; }

            public Type ImplementationType { get; set; }

            public object Instance { get; set; }

            public bool IsSingleton { get; set; }
        }
    }
}
