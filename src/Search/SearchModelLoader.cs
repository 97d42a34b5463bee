/*
 * Fills plain model objects from search result documents. Each public instance property of the
 * model's runtime type that carries SearchFieldAttribute gets the value of the named document
 * field, converted to the property's type where the two differ. SelectModels builds one new model
 * per document in a result set and loads it the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Telerik.Sitefinity.Services.Search.Data;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class SearchModelLoader : ISearchModelLoader
    {
        public void LoadModel<T>(T model, IDocument document) where T : class
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            // Uses the runtime type rather than T, so properties declared on a derived model are
            // loaded too.
            foreach (var property in model.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var attribute = (SearchFieldAttribute)Attribute.GetCustomAttribute(property, typeof(SearchFieldAttribute));
                if (attribute != null)
                {
                    this.LoadProperty<T>(model, document, property, attribute);
                }
            }
        }

        public IList<T> SelectModels<T>(IResultSet results) where T : class, new()
        {
            if (results == null)
            {
                throw new ArgumentNullException("results");
            }

            return results.Select<IDocument, T>(document =>
            {
                var model = new T();
                this.LoadModel<T>(model, document);
                return model;
            }).ToList<T>();
        }

        private void LoadProperty<T>(T model, IDocument document, PropertyInfo property, SearchFieldAttribute attribute) where T : class
        {
            var propertyType = property.PropertyType;
            var fieldName = attribute.FieldName;
            var fieldValue = document.GetValue(fieldName);

            // Reference types and Nullable<> count as nullable. A boxed value never reports a
            // Nullable<> type, so valueNullable is true only for non-null reference values such as
            // strings.
            var propertyNullable = (propertyType.IsValueType) ? Nullable.GetUnderlyingType(propertyType) != null : true;
            var valueType = fieldValue != null ? fieldValue.GetType() : null;
            var valueNullable = valueType != null && ((valueType.IsValueType) ? Nullable.GetUnderlyingType(valueType) != null : true);

            // A null field on a non-nullable property matches no branch below, and the property
            // keeps its current value.
            if (fieldValue == null && propertyNullable)
            {
                property.SetValue(model, null);
                return;
            }

            if (fieldValue != null && propertyType.IsEnum)
            {
                var asString = fieldValue.ToString();
                try
                {
                    // The value's string form is parsed case-insensitively, so "active" fills an
                    // enum member named Active; a failed parse leaves the property unchanged.
                    property.SetValue(model, Enum.Parse(propertyType, asString, true));
                }
                catch
                {
                    // Let it slide
                }
            }
            else if (fieldValue != null && !propertyNullable && valueNullable)
            {
                // Special case to load nullable field into a not nullable property
                var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
                // Reached for a value-type property given a reference value; for example, the
                // string "42" for an int property becomes 42.
                var v = Convert.ChangeType(fieldValue, type);
                property.SetValue(model, v);
                return;
            }
            else if (fieldValue != null && propertyNullable && !valueNullable)
            {
                // A value of another type, such as a number for a string property, is converted.
                property.SetValue(model, propertyType.IsInstanceOfType(fieldValue) ? fieldValue : Convert.ChangeType(fieldValue, Nullable.GetUnderlyingType(propertyType) ?? propertyType));
                return;
            }
            else if (fieldValue != null && fieldValue.GetType() != propertyType)
            {
                // Covers the remaining type mismatches, such as a long field value for an int
                // property; a value of exactly the property's type is assigned as is in the next
                // branch.
                var newValue = Convert.ChangeType(fieldValue, Nullable.GetUnderlyingType(propertyType) ?? propertyType);
                property.SetValue(model, newValue);

            }
            else if (fieldValue != null && fieldValue.GetType() == propertyType)
            {
                property.SetValue(model, fieldValue);
            }
        }
    }
}
