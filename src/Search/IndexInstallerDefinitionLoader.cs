using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class IndexInstallerDefinitionLoader : IIndexInstallerDefinitionLoader
    {
        private readonly ILoadableTypeReader _typeReader;

        public IndexInstallerDefinitionLoader(ILoadableTypeReader typeReader)
        {
            if (typeReader == null)
            {
                throw new ArgumentNullException("typeReader");
            }

            this._typeReader = typeReader;

        }

        /// <summary>
        /// Creates one instance of every non-interface, non-abstract type that implements the
        /// definition interface, in every loaded assembly. Each type needs a public parameterless
        /// constructor.
        /// </summary>
        public IList<IIndexInstallerDefinition> GetAllDefinitions()
        {
            var definitionType = typeof(IIndexInstallerDefinition);

            return this._typeReader.GetTypesFromAllAssemblies().Where(x => !x.IsInterface && !x.IsAbstract && definitionType.IsAssignableFrom(x))
                .ToList()
                .Select(x => (IIndexInstallerDefinition)Activator.CreateInstance(x))
                .ToList();
        }
    }
}
