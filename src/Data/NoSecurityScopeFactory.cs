using System;
using Telerik.Sitefinity.DynamicModules;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Data
{
    public class NoSecurityScopeFactory : INoSecurityScopeFactory
    {
        public NoSecurityScope GetNoSecurityScope(DynamicModuleManager moduleManager)
        {
            // Null is rejected here with ArgumentNullException, before the scope would dereference
            // the manager.
            moduleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
            return new NoSecurityScope(moduleManager);
        }
        public NoSecurityScope GetNoSecurityScope()
        {
            return new NoSecurityScope();
        }
    }
}
