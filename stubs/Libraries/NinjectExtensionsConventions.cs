// Stand-in for Ninject.Extensions.Conventions: the convention binding
// kernel.Bind(x => x.From(assembly).SelectAllClasses().Excluding(types).BindAllInterfaces()
//     .Configure(c => c.InTransientScope())).
// SelectAllClasses takes the public, non-abstract classes of the assemblies (static classes are
// abstract, so they are left out). An open generic class is bound to those of its generic
// interfaces whose type arguments are exactly its own type parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions
{
    public static class ExtensionsForIBindingRoot
    {
        /// <summary>
        /// Runs the given convention description and creates the bindings it asks for.
        /// </summary>
        public static void Bind(this IBindingRoot bindingRoot, Action<IFromSyntax> configure)
        {
            if (bindingRoot == null) throw new ArgumentNullException(nameof(bindingRoot));
            if (configure == null) throw new ArgumentNullException(nameof(configure));

            configure(new ConventionSyntax(bindingRoot));
        }
    }

    public interface IFromSyntax
    {
        ISelectSyntax From(params Assembly[] assemblies);

        ISelectSyntax From(IEnumerable<Assembly> assemblies);
    }

    public interface ISelectSyntax
    {
        IExcludeIncludeBindSyntax SelectAllClasses();
    }

    public interface IExcludeIncludeBindSyntax
    {
        IExcludeIncludeBindSyntax Excluding(IEnumerable<Type> types);

        IExcludeIncludeBindSyntax Excluding(params Type[] types);

        IExcludeIncludeBindSyntax Excluding<T>();

        IConfigureSyntax BindAllInterfaces();
    }

    public interface IConfigureSyntax
    {
        /// <summary>
        /// Applies the callback to the binding made for each selected class.
        /// </summary>
        IConfigureSyntax Configure(Action<IBindingWhenInNamedWithOrOnSyntax<object>> configure);
    }

    internal class ConventionSyntax : IFromSyntax, ISelectSyntax, IExcludeIncludeBindSyntax, IConfigureSyntax
    {
        private readonly IBindingRoot _bindingRoot;
        private readonly List<Assembly> _assemblies = new List<Assembly>();
        private readonly HashSet<Type> _excluded = new HashSet<Type>();
        private readonly List<IBindingWhenInNamedWithOrOnSyntax<object>> _bindings =
            new List<IBindingWhenInNamedWithOrOnSyntax<object>>();

        public ConventionSyntax(IBindingRoot bindingRoot)
        {
            _bindingRoot = bindingRoot;
        }

        public ISelectSyntax From(params Assembly[] assemblies)
        {
            return From((IEnumerable<Assembly>)assemblies);
        }

        public ISelectSyntax From(IEnumerable<Assembly> assemblies)
        {
            if (assemblies == null) throw new ArgumentNullException(nameof(assemblies));
            _assemblies.AddRange(assemblies);
            return this;
        }

        public IExcludeIncludeBindSyntax SelectAllClasses()
        {
            return this;
        }

        public IExcludeIncludeBindSyntax Excluding(IEnumerable<Type> types)
        {
            if (types == null) throw new ArgumentNullException(nameof(types));
            _excluded.UnionWith(types);
            return this;
        }

        public IExcludeIncludeBindSyntax Excluding(params Type[] types)
        {
            return Excluding((IEnumerable<Type>)types);
        }

        public IExcludeIncludeBindSyntax Excluding<T>()
        {
            return Excluding(typeof(T));
        }

        public IConfigureSyntax BindAllInterfaces()
        {
            foreach (Type type in SelectedClasses())
            {
                Type[] services = GetInterfaces(type);
                if (services.Length == 0)
                {
                    continue;
                }

                _bindings.Add(_bindingRoot.Bind(services).To(type));
            }
            return this;
        }

        public IConfigureSyntax Configure(Action<IBindingWhenInNamedWithOrOnSyntax<object>> configure)
        {
            if (configure == null) throw new ArgumentNullException(nameof(configure));
            foreach (var binding in _bindings)
            {
                configure(binding);
            }
            return this;
        }

        private IEnumerable<Type> SelectedClasses()
        {
            return _assemblies
                .Distinct()
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => t.IsClass && !t.IsAbstract && !IsExcluded(t));
        }

        private bool IsExcluded(Type type)
        {
            return _excluded.Contains(type)
                || (type.IsGenericType && _excluded.Contains(type.GetGenericTypeDefinition()));
        }

        private static Type[] GetInterfaces(Type type)
        {
            if (!type.IsGenericTypeDefinition)
            {
                return type.GetInterfaces();
            }

            // An open class binds to an open interface only when the interface is closed over
            // exactly the class's own type parameters, in order.
            Type[] parameters = type.GetGenericArguments();
            return type.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericArguments().SequenceEqual(parameters))
                .Select(i => i.GetGenericTypeDefinition())
                .ToArray();
        }
    }
}
