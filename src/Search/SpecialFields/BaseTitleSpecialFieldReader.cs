/*
 * Indexes the item's Title as a trimmed string for fields ending in _BaseTitle. The arguments are
 * validated first, and the item must expose dynamic fields. The Title is then read as an Lstring,
 * and a read that throws or a blank title gives an empty string.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class BaseTitleSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_BaseTitle";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(string);
            }
        }

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws instead of giving a default, so
            // callers must pass all three.
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException("field");
            }

            if (wrapperObject == null)
            {
                throw new ArgumentNullException("wrapperObject");
            }

            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            var dynamicField = GetRealName(field);

            // Items without dynamic fields return null, not the empty-string default.
            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return null;
            }

            try
            {
                // The field name is fixed as "Title" here, whatever prefix the index field
                // carries.
                var rawValue = dynamicModel.GetValue<Lstring>("Title");
                // A null or blank title gives an empty string; otherwise the text is trimmed, so "
                // News " becomes "News".
                return !string.IsNullOrWhiteSpace(rawValue) ? rawValue.Trim() : "";
            }
            catch
            {
            }

            return "";
        }
    }
}
