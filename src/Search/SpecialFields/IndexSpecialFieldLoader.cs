/*
 * Routes each index field to the first reader in the list whose IsType accepts the name, that is,
 * whose suffix ends it. GetDefault returns that reader's default, or null when none matches.
 * MapField writes the reader's value onto the WrapperObject under the full field name and does
 * nothing for an unmatched field. The first match in list order wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class IndexSpecialFieldLoader : IIndexSpecialFieldLoader
    {
        #region Properties

        private readonly IList<IIndexSpecialFieldReader> _fieldReaders;

        #endregion

        #region Constructor

        /// <summary>
        /// The list is stored as given, so later changes to it change dispatch.
        /// </summary>
        public IndexSpecialFieldLoader(IList<IIndexSpecialFieldReader> fieldReaders)
        {
            _fieldReaders = fieldReaders ?? throw new ArgumentNullException("fieldReaders");
        }

        #endregion

        #region IIndexSpecialFieldLoader Implementation

        public object GetDefault(string field)
        {
            var fieldReader = _fieldReaders.FirstOrDefault(x => x.IsType(field));

            return fieldReader == null ? null : fieldReader.GetDefault();
        }

        public void MapField(string field, WrapperObject wrapperObject, object dataItem)
        {
            // IsType throws on a blank field name, so such names fail here before any reader runs.
            var fieldReader = _fieldReaders.FirstOrDefault(x => x.IsType(field));
            if (fieldReader == null)
            {
                return;
            }

            // Exceptions thrown by the reader, such as argument errors, are not caught and reach
            // the caller.
            var value = fieldReader.GetValue(field, wrapperObject, dataItem);
            // The property written keeps the suffixed name, for example Location_AddrCity rather
            // than Location, and replaces any existing value.
            wrapperObject.SetOrAddProperty(field, value);
        }

        #endregion
    }
}
