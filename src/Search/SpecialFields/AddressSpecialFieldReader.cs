/*
 * Shared base for the address readers. GetAddress strips the reader's suffix from the index field
 * name and reads that dynamic field of the item as a Sitefinity Address; each subclass then picks
 * out one part of it.
 */
using System;
using Telerik.Sitefinity.GeoLocations.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public abstract class AddressSpecialFieldReader : SpecialFieldReaderBase
    {
        /// <summary>
        /// Throws on a blank field or a null item, but returns null when the item has no dynamic
        /// fields or the read fails; for example, Location_AddrCity reads the field Location.
        /// </summary>
        protected Address GetAddress(string field, object dataItem)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException("field");
            }

            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return null;
            }

            var dynamicField = GetRealName(field);
            try
            {
                // If this read throws for any reason, such as a missing field or a value of
                // another type, the exception is dropped and null is returned below.
                return dynamicModel.GetValue<Address>(dynamicField);
            }
            catch
            {
            }

            return null;
        }
    }
}
