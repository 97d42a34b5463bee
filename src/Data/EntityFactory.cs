using Zalrivel.Sitefinity.Utils.Data.Entities;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Model;

namespace Zalrivel.Sitefinity.Utils.Data
{
  /// <summary>
  /// Note that when using this, derived classes must assume that the TEntity does not contain any content, but rather
  /// represents a temporary object. 
  /// </summary>
  public abstract class EntityFactory<TEntity> : IEntityFactory<TEntity> where TEntity : Entity, new()
  {
    /// <summary>
    /// Loads fields specific to this entity from the DynamicContent.
    /// </summary>
    protected abstract void LoadFields(TEntity entity, DynamicContent content);
    /// <summary>
    /// Materialises the query once before mapping, so LoadFields runs on loaded items rather than
    /// inside the query.
    /// </summary>
    public virtual IList<TEntity> BuildList(IQueryable<DynamicContent> contentQuery)
    {
      var contentItems = contentQuery.ToList();
      return BuildList(contentItems);
    }
    public virtual IList<TEntity> BuildList(IList<DynamicContent> contents)
    {
      return contents.Select(content => Build(content)).ToList();
    }
    public virtual TEntity Build(DynamicContent content)
    {
      // MasterId always points to the master: a master's own id, otherwise OriginalContentId. For
      // a live item with id A copied from master B, Id is A and MasterId is B.
      var entity = new TEntity
      {
        Id = content.Id,

        MasterId = content.Status == ContentLifecycleStatus.Master ? content.Id : content.OriginalContentId,

        Status = content.Status,

        Visible = content.Visible,

        Title = content.GetValue(TitleFieldName)?.ToString(),

        PublicationDate = content.PublicationDate,

        UrlName = content.UrlName,
        ContentItem = AssignContentItem ? content : null
      };

      // Runs after the base fields are set, so derived classes can read or overwrite them.
      LoadFields(entity, content);


      return entity;
    }
    /// <summary>
    /// Indicates whether to populate the <see cref="Entity.ContentItem"/> may or may not be assigned.  May be useful to set as false for situations
    /// where the object might otherwise keep returning references and chewing up memory also set to false.
    /// </summary>
    protected virtual bool AssignContentItem => true;
    /// <summary>
    /// Indicates the name of the standard "Title" field.
    /// </summary>
    protected virtual string TitleFieldName => "Title";

    /// <summary>
    /// Returns the stored value of a single choice field, or null when it is empty, missing or not
    /// readable as a choice.
    /// </summary>
    protected virtual string GetChoiceValue(DynamicContent content, string fieldName)
    {
      if (content == null) throw new ArgumentNullException(nameof(content)); ;
      if (string.IsNullOrWhiteSpace(fieldName)) throw new ArgumentNullException(nameof(fieldName));
      // Any read error, such as a wrong field type, is swallowed and treated as no value.
      try
      {
        var choiceOption = content.GetValue<ChoiceOption>(fieldName);
        if (choiceOption == null)
          return null;


        return choiceOption.PersistedValue;
      }
      catch
      {
        return null;
      }
    }
    public virtual void LoadContent(DynamicContent content, TEntity entity)
    {
      // for override
    }
  }
}
