using System;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;

namespace Zalrivel.Sitefinity.Utils.Data.Entities
{
  /// <summary>
  /// Base of the entities that <see cref="EntityFactory{TEntity}"/> builds from dynamic content.
  /// </summary>
  public class Entity
  {
    public Guid Id { get; set; }
    public Guid MasterId { get; set; }
    public ContentLifecycleStatus Status { get; set; }
    public bool Visible { get; set; }
    public string Title { get; set; }
    public DateTime PublicationDate { get; set; }
    public string UrlName { get; set; }
    public DynamicContent ContentItem { get; set; }
  }
}
