namespace Zalrivel.Sitefinity.Utils.Files.Interfaces
{
    /// <summary>
    /// A manifest resource of an assembly.
    /// </summary>
    public interface IEmbeddedResource
    {
        string GetString();
    }
}
