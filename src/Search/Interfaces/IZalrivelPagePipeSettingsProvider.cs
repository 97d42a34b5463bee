/*
 * Exposes the page pipe settings object through a read-write property.
 */
namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IZalrivelPagePipeSettingsProvider
    {
        ZalrivelPagePipeSettings Settings { get; set; }
    }
}
