/*
 * Contract that turns DynamicContent into TEntity objects, which must derive from Entity and have
 * a public parameterless constructor; lists can come from a query or a list.
 */
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Data.Entities;
using Telerik.Sitefinity.DynamicModules.Model;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
  public interface IEntityFactory<TEntity> where TEntity : Entity, new()
  {
    IList<TEntity> BuildList(IQueryable<DynamicContent> contentQuery);
    IList<TEntity> BuildList(IList<DynamicContent> contents);
    TEntity Build(DynamicContent content);
    void LoadContent(DynamicContent content, TEntity entity);
  }
}
