/*
 * Indexes a URL built by the injected ISearchUrlBuilder for fields ending in _Url. Only items
 * implementing IHasUrlName reach the builder; all others give an empty string. IndexDataType is
 * inherited, so the value is reported as a string.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class UrlSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        #region Members

        private readonly ISearchUrlBuilder _searchUrlBuilder;

        #endregion

        #region Constructor

        public UrlSpecialFieldReader(ISearchUrlBuilder searchUrlBuilder)
        {
            // A null builder fails here, so GetValue can rely on it being set.
            _searchUrlBuilder = searchUrlBuilder ?? throw new ArgumentNullException("searchUrlBuilder");
        }

        #endregion

        public override string Suffix
        {
            get
            {
                return "_Url";
            }
        }

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws instead of giving the empty
            // default.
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

            // Data Item Has No Url Name
            if (!(dataItem is IHasUrlName))
            {
                return "";
            }

            // Because of the check above, a PageNode reaches the builder only if it also
            // implements IHasUrlName.
            return _searchUrlBuilder.GetUrl(dataItem);
        }
    }
}
