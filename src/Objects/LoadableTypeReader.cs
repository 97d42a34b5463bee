/*
 * Collects every type that can be loaded from all assemblies the wrapped app domain has loaded,
 * for code that scans for types.
 */
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public class LoadableTypeReader : ILoadableTypeReader
	{
		private readonly IAppDomainWrapper _appDomain;

		public LoadableTypeReader(IAppDomainWrapper appDomain)
		{
			if (appDomain == null)
			{
				throw new ArgumentNullException("appDomain");
			}

			_appDomain = appDomain;
		}

		public IList<Type> GetTypesFromAllAssemblies()
		{
			var assemblies = _appDomain.GetAssemblies();

            var types = new List<Type>();

			// A ReflectionTypeLoadException from one assembly does not stop the scan of the
			// others.
			foreach (var assembly in assemblies)
			{
                try
                {
                    types.AddRange(assembly.GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // When some types fail to load, the exception's Types array still holds the
                    // loadable ones, with null in place of each failure, so the non-null entries
                    // are kept.
                    types.AddRange(ex.Types.Where(x => x != null).ToList());
                }
            }

			return types;
		}
	}
}
