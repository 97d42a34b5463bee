using Telerik.Sitefinity.DynamicModules;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
    public interface INoSecurityScopeFactory
    {
        NoSecurityScope GetNoSecurityScope(DynamicModuleManager moduleManager);
        NoSecurityScope GetNoSecurityScope();
    }
}
