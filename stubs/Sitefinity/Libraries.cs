// Stand-in for the host CMS (Telerik.Sitefinity): media libraries. Images are kept in memory per
// provider; the other library types are empty (nothing in the library calls them). Written from
// the library's callers; not the real product.
using System;
using System.Linq;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Libraries.Model;

namespace Telerik.Sitefinity.Libraries.Model
{
    public class MediaContent : Content
    {
        public string MediaUrl { get; set; }
    }

    public class Image : MediaContent
    {
        public Telerik.Sitefinity.Model.Lstring AlternativeText { get; set; }
    }

    public class Document : MediaContent { }
    public class Video : MediaContent { }
    public class Library : Content { }
    public class Album : Library { }
    public class DocumentLibrary : Library { }
    public class VideoLibrary : Library { }
    /// <summary>
    /// Thumbnail, MediaFileUrl and MediaFileLink have no members in this stub, unlike Sitefinity's
    /// classes of those names.
    /// </summary>
    public class Thumbnail { }
    public class MediaFileUrl { }
    public class MediaFileLink { }
}

namespace Telerik.Sitefinity.Model
{
    public class LanguageData { }
}

namespace Telerik.Sitefinity.BlobStorage
{
    public interface IBlobContent { }
}

namespace Telerik.Sitefinity.Modules.Libraries
{
    public class LibrariesDataProvider : DataProviderBase
    {
    }

    public class LibrariesManager : ManagerBase<LibrariesDataProvider>
    {
        private LibrariesManager(string providerName, string transactionName) : base(providerName, transactionName) { }

        public static LibrariesManager GetManager() => new LibrariesManager(null, null);
        public static LibrariesManager GetManager(string providerName) => new LibrariesManager(providerName, null);
        public static LibrariesManager GetManager(string providerName, string transactionName) => new LibrariesManager(providerName, transactionName);

        public Image CreateImage() => Work.Add(new Image());

        public Image GetImage(Guid id)
        {
            var image = GetImages().FirstOrDefault(x => x.Id == id);
            if (image == null) throw new ItemNotFoundException("No image with id " + id);
            return image;
        }

        public IQueryable<Image> GetImages() => Work.Query<Image>();
    }
}
