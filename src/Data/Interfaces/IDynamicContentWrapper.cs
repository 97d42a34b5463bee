/*
 * Obsolete contract, flagged by a compiler warning at each use, built around one DynamicContent
 * item: it exposes the item's identity, lifecycle and publication properties, typed field reads
 * and writes, child items, and relations by field name.
 */
using System;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Model;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
	[Obsolete("Do not use any longer. If a method returns this type then that code should be updated to newer standards.")]
	public interface IDynamicContentWrapper
	{
		Guid Id { get; set; }
		Guid OriginalContentId { get; set; }
		bool Visible { get; set; }
		DateTime PublicationDate { get; set; }
		ContentLifecycleStatus Status { get; set; }
		string UrlName { get; set; }
		DynamicContent DynamicContentItem { get; }
		/// <summary>
		/// The culture parameter is optional and is null when callers leave it out.
		/// </summary>
		void SetWorkflowStatus(string applicationName, string status, CultureInfo culture = null);
		TValue GetValue<TValue>(string fieldName);
		void SetValue(string fieldName, object value);
		void AddChildItem(IDynamicContentWrapper content);
		IQueryable<DynamicContent> GetChildItems(Type dynamicContentType);
		IQueryable<DynamicContent> GetRelatedItems(string field);
		IQueryable<T> GetRelatedItems<T>(string field) where T : IDataItem;
		void DeleteRelation(IDataItem item, string fieldName);
		void CreateRelation(IDataItem item, string fieldName);
		/// <summary>
		/// Takes another wrapper rather than a DynamicContent, so two wrapped items can be linked
		/// without unwrapping either.
		/// </summary>
		void CreateRelation(IDynamicContentWrapper item, string fieldName);
		void DeleteRelations();
		void DeleteRelations(string fieldName);
	}
}
