/*
 * Finds the related-data link that a Sitefinity item holds in a given field and, for image fields,
 * loads the linked image. Managers come from the injected factory. GetRelatedImage reuses
 * GetContentLink and then asks for the image from the libraries manager of the child item's own
 * provider.
 */
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Ninject;
using System;
using System.Linq;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Model.ContentLinks;
using Telerik.Sitefinity.Modules.Libraries;

namespace Zalrivel.Sitefinity.Utils.Data
{
  public class ContentLinkLoader : IContentLinkLoader
  {
    private readonly ISitefinityManagerFactory _sitefinityManagerFactory;
    public ContentLinkLoader(ISitefinityManagerFactory sitefinityManagerFactory)
    {
      _sitefinityManagerFactory = sitefinityManagerFactory;
    }
    public static IContentLinkLoader GetInstance()
    {
      return FrontendModule.Current.DependencyResolver.Get<IContentLinkLoader>();
    }
    public ContentLink GetContentLink(Guid masterId, Type type, string field)
    {
      var contentLinksManager = _sitefinityManagerFactory.GetManager<Telerik.Sitefinity.Data.ContentLinks.ContentLinksManager>();
      // Links whose child item is deleted are skipped. If several links remain, only the first is
      // returned, and null is returned when none remain.
      return contentLinksManager.GetContentLinks(masterId, type, field).Where(x => !x.IsChildDeleted).FirstOrDefault();
    }
    public Image GetRelatedImage(Guid masterId, Type type, string field)
    {
      var contentLink = GetContentLink(masterId, type, field);
      // A field with no live link gives null, without any libraries manager being created.
      return contentLink == null
          ? null
          : _sitefinityManagerFactory.GetManager<LibrariesManager>(contentLink.ChildItemProviderName).GetImage(contentLink.ChildItemId);
    }
  }
}
