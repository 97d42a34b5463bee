/*
 * Builds an object from a type name string. Type.GetType resolves the name, and the type is then
 * requested from the Ninject kernel, so its dependencies are injected.
 */
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Ninject;
using System;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	public class InstanceHelper : IInstanceHelper
	{
		private readonly IKernel _kernel;

		public InstanceHelper(IKernel kernel)
		{
			if (kernel == null)
			{
				throw new ArgumentNullException("kernel");
			}

			_kernel = kernel;
		}

		public T GetInstance<T>(string classPath)
		{
			if (classPath == null)
			{
				throw new ArgumentNullException("classPath");
			}

			if (classPath.Trim() == "")
			{
				throw new ArgumentException("Invalid class path");
			}

			// Unless the name is assembly-qualified, Type.GetType searches only the calling
			// assembly and mscorlib.
			var type = Type.GetType(classPath);

			if (type == null)
			{
				throw new NullReferenceException("Could not get CLR type for " + classPath);
			}

			// The cast throws InvalidCastException if the resolved type is not a T.
			var instance = (T)_kernel.Get(type);

			if (instance == null)
			{
				throw new NullReferenceException("Could not create instance for " + classPath);
			}

			return instance;
		}
	}
}
