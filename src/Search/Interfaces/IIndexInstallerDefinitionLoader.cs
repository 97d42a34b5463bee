/*
 * Supplies every index definition as a list, the same list type that IIndexInstaller.Install
 * accepts.
 */
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IIndexInstallerDefinitionLoader
    {
        IList<IIndexInstallerDefinition> GetAllDefinitions();
    }
}
