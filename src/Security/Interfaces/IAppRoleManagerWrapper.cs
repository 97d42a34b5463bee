namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    /// <summary>
    /// The role manager wrapper for the "AppRoles" role provider.
    /// </summary>
    public interface IAppRoleManagerWrapper : IRoleManagerWrapper
    {
    }
}
