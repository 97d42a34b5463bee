/*
 * Indexes any list-valued dynamic field as an array of strings, for fields ending in _SArr. The
 * field is read untyped. When the result implements IList, its elements are copied, nulls are
 * dropped and each is converted with ToString. Every other outcome (no dynamic fields, a read that
 * throws, or a value that is not a list) gives an empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class StringArraySpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_SArr";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(string[]);
            }
        }

        public object GetDefault()
        {
            return new string[] { };
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws rather than giving the empty array.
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

            // For example, Tags_SArr reads the dynamic field Tags.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return new string[] { };
            }

            // If the read throws, the exception is dropped and rawValue stays null, which fails
            // the IList check below.
            object rawValue = null;
            try
            {
                rawValue = dynamicModel.GetValue(dynamicField);
            }
            catch
            {
            }

            // Only IList values count, so a string or an enumerable that is not an IList gives an
            // empty array. For example, a list of 3, null and 7 becomes "3" and "7".
            if (rawValue is IList)
            {
                var values = new List<object>();
                foreach(var obj in ((IList)rawValue))
                {
                    values.Add(obj);
                }

                // Null elements are left out.
                return values.Where(x => x != null).Select(x => x.ToString()).ToArray();
            }

            return new string[] { };
        }
    }
}
