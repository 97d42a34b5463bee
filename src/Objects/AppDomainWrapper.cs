/*
 * Puts AppDomain.GetAssemblies behind IAppDomainWrapper so LoadableTypeReader can read assemblies
 * through it; a null domain is rejected.
 */
using System;
using System.Reflection;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public class AppDomainWrapper : IAppDomainWrapper
	{
		private readonly AppDomain _domain;

		public AppDomainWrapper(AppDomain domain)
		{
			if (domain == null)
			{
				throw new ArgumentNullException("domain");
			}

			_domain = domain;
		}

		public Assembly[] GetAssemblies()
		{
			return _domain.GetAssemblies();
		}
	}
}
