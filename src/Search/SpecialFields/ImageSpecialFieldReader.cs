/*
 * Shared base for the image readers. GetImage strips the suffix and reads that property from the
 * WrapperObject rather than from the item itself. It accepts either a single Image or a
 * List<IDataItem>, from which the first entry is taken, and returns null for anything else or on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public abstract class ImageSpecialFieldReader : SpecialFieldReaderBase
    {
        /// <summary>
        /// All three arguments are required here, unlike the address base, which never touches the
        /// wrapper.
        /// </summary>
        protected Image GetImage(string field, WrapperObject wrapperObject, object dataItem)
        {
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

            try
            {
                // The image must already be on the wrapper under the stripped name; for example,
                // Photo_ImgUrl reads the property Photo.
                var rawImageValue = wrapperObject.GetProperty(dynamicField);

                if (rawImageValue is Image)
                {
                    return ((Image)rawImageValue);
                }
                else if (rawImageValue is List<IDataItem>)
                {
                    // Only the first entry is used. An empty list gives null, and a first entry
                    // that is not an Image makes the cast throw, which the catch turns into null.
                    return ((Image)((List<IDataItem>)rawImageValue).FirstOrDefault());
                }

                // Any other value, including null, gives no image.
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
