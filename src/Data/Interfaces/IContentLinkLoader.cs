/*
 * Contract that, given an item's master id, its CLR type and a field name, returns a ContentLink
 * or an Image.
 */
using System;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Model.ContentLinks;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
  public interface IContentLinkLoader
  {
    ContentLink GetContentLink(Guid masterId, Type type, string field);
    Image GetRelatedImage(Guid masterId, Type type, string field);
  }
}
