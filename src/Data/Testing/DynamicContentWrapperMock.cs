/*
 * Implements IDynamicContentWrapper in memory, with field values held in a dictionary keyed by
 * field name, so SetValue and GetValue work without a Sitefinity data store. Each instance gets a
 * new Guid that serves as both Id and OriginalContentId. Status, visibility, URL name and date are
 * plain auto-properties. The relation, child-item and workflow members have empty bodies or return
 * null.
 */
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Model;

namespace Zalrivel.Sitefinity.Utils.Data.Testing
{
    public class DynamicContentWrapperMock : IDynamicContentWrapper
    {
        /// <summary>
        /// Field names use the default case-sensitive comparer, and null values can be stored.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// Created once per mock, so DynamicContentItem returns the same object on every call; it
        /// is never filled from _values.
        /// </summary>
        private readonly DynamicContent _fakeContent = new DynamicContent();

        public DynamicContentWrapperMock()
        {
            Id = Guid.NewGuid();
            OriginalContentId = Id;
        }

        /// <summary>
        /// Adds the field on first use and overwrites it afterwards; a null fieldName makes the
        /// dictionary throw ArgumentNullException.
        /// </summary>
        public virtual void SetValue(string fieldName, object value)
        {
            if (!_values.ContainsKey(fieldName))
            {
                _values.Add(fieldName, value);
                return;
            }

            _values[fieldName] = value;
        }

        public virtual TValue GetValue<TValue>(string fieldName)
        {
            if (_values.ContainsKey(fieldName))
            {
                // Direct cast: a stored int read as long throws InvalidCastException, and a stored
                // null read as a value type throws NullReferenceException.
                return (TValue)_values[fieldName];
            }

            // An unset field yields null for reference types and zero or false for value types.
            return default(TValue);
        }

        public virtual DynamicContent DynamicContentItem
        {
            get { return _fakeContent; }
        }

        public virtual Guid Id { get; set; }

        public virtual Guid OriginalContentId { get; set; }

        public virtual bool Visible { get; set; }

        public string UrlName { get; set; }

        public virtual ContentLifecycleStatus Status { get; set; }

        public virtual void SetWorkflowStatus(string applicationName, string status, CultureInfo culture = null)
        {
        }

        public void AddChildItem(IDynamicContentWrapper content)
        {
        }

        public IQueryable<DynamicContent> GetChildItems(Type dynamicContentType)
        {
            return null;
        }

        public IQueryable<DynamicContent> GetRelatedItems(string field)
        {
            return null;
        }

        public IQueryable<T> GetRelatedItems<T>(string field) where T : IDataItem
        {
            return null;
        }

        public DateTime PublicationDate { get; set; }

        public void DeleteRelation(IDataItem item, string fieldName)
        {
        }

        public void CreateRelation(IDataItem item, string fieldName)
        {
        }

        public void DeleteRelations()
        {
        }

        public void DeleteRelations(string fieldName)
        {
        }

        public void CreateRelation(IDynamicContentWrapper item, string fieldName)
        {
        }
    }
}
