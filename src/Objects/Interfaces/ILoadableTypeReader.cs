/*
 * Returns a list of Type objects drawn from all assemblies, through one method.
 */
using System;
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface ILoadableTypeReader
    {
        IList<Type> GetTypesFromAllAssemblies();
    }
}
