/*
 * Forwards every property and method of IDynamicContentWrapper to the single DynamicContent item
 * given at construction, so callers work against an interface instead of the Sitefinity type.
 * Setters write straight to the wrapped item and nothing is cached. Members that take another
 * wrapper unwrap it through its DynamicContentItem before calling Sitefinity.
 */
using System;
using System.Globalization;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Telerik.Sitefinity;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Model.ContentLinks;
using Telerik.Sitefinity.RelatedData;
namespace Zalrivel.Sitefinity.Utils.Data
{
	/// <summary>
	/// Wraps a Sitefinity DynamicContent object for mocking purposes.
	///
	/// Intended to mirror the Sitefinity DynamicContent object in a way that can be used for Set and Get purposes when testing,
	/// such as when using a service that calls methods on Sitefinity's DynamicModuleManager.
	/// </summary>
	[Obsolete("Do not use any longer. If a method returns this type then that code should be updated to newer standards.")]
	public class DynamicContentWrapper : IDynamicContentWrapper
	{
		public DynamicContentWrapper(DynamicContent content)
		{
			// The null check guarantees DynamicContentItem is set, so none of the forwarding
			// members below can hit a null item of their own.
			if (content == null)
			{
				throw new ArgumentNullException(nameof(content));
			}

			DynamicContentItem = content;
		}

		#region IDynamicContentWrapper Members

		public System.Guid Id
		{
			get { return DynamicContentItem.Id; }
			set { DynamicContentItem.Id = value; }
		}

		public System.Guid OriginalContentId
		{
			get { return DynamicContentItem.OriginalContentId; }
			set { DynamicContentItem.OriginalContentId = value; }
		}

		public bool Visible
		{
			get { return DynamicContentItem.Visible; }
			set { DynamicContentItem.Visible = value; }
		}

		public System.DateTime PublicationDate
		{
			get { return DynamicContentItem.PublicationDate; }
			set { DynamicContentItem.PublicationDate = value; }
		}

		public Telerik.Sitefinity.GenericContent.Model.ContentLifecycleStatus Status
		{
			get { return DynamicContentItem.Status; }
			set { DynamicContentItem.Status = value; }
		}

		public string UrlName
		{
			get { return DynamicContentItem.UrlName; }
			set { DynamicContentItem.UrlName = value; }
		}

		/// <summary>
		/// A null culture is passed through to Sitefinity unchanged.
		/// </summary>
		public void SetWorkflowStatus(string applicationName, string status, CultureInfo culture = null)
		{
			DynamicContentItem.SetWorkflowStatus(applicationName, status, culture);
		}

		public TValue GetValue<TValue>(string fieldName)
		{
			return DynamicContentItem.GetValue<TValue>(fieldName);
		}

		public void SetValue(string fieldName, object value)
		{
			DynamicContentItem.SetValue(fieldName, value);
		}

		/// <summary>
		/// The child is unwrapped to its underlying DynamicContent before it is attached, so both
		/// sides of the call are Sitefinity items.
		/// </summary>
		public void AddChildItem(IDynamicContentWrapper content)
		{
			DynamicContentItem.AddChildItem(content.DynamicContentItem);
		}

		public IQueryable<DynamicContent> GetChildItems(Type dynamicContentType)
		{
			return DynamicContentItem.GetChildItems(dynamicContentType);
		}

		/// <summary>
		/// Related items are typed as DynamicContent here. The generic overload below serves other
		/// IDataItem types.
		/// </summary>
		public IQueryable<DynamicContent> GetRelatedItems(string field)
		{
			return DynamicContentItem.GetRelatedItems<DynamicContent>(field);
		}

		/// <summary>
		/// Set only in the constructor. It is public so that other wrappers can unwrap this one.
		/// </summary>
		public DynamicContent DynamicContentItem { get; }

		public IQueryable<T> GetRelatedItems<T>(string field) where T : IDataItem
		{
			return DynamicContentItem.GetRelatedItems<T>(field);
		}

		public void DeleteRelation(IDataItem item, string fieldName)
		{
			DynamicContentItem.DeleteRelation(item, fieldName);
		}

		public void CreateRelation(IDataItem item, string fieldName)
		{
			DynamicContentItem.CreateRelation(item, fieldName);
		}

		/// <summary>
		/// A null wrapper is rejected before unwrapping. The relation is then created between the
		/// two underlying items.
		/// </summary>
		public void CreateRelation(IDynamicContentWrapper item, string fieldName)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			DynamicContentItem.CreateRelation(item.DynamicContentItem, fieldName);
		}

		/// <summary>
		/// Removes relations in every field, whereas the overload below limits removal to one field
		/// name.
		/// </summary>
		public void DeleteRelations()
		{
			DynamicContentItem.DeleteRelations();
		}

		public void DeleteRelations(string fieldName)
		{
			DynamicContentItem.DeleteRelations(fieldName);
		}

		#endregion
	}
}
