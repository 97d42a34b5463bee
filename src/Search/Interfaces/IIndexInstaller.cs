/*
 * Installs search indexes from a list of definitions in a single call.
 */
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IIndexInstaller
    {
        void Install(IList<IIndexInstallerDefinition> definitions);
    }
}
