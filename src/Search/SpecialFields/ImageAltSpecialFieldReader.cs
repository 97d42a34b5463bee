/*
 * Indexes the alternative text of an image field for fields ending in _ImgAlt, using
 * ImageSpecialFieldReader.GetImage; it gives an empty string when no image is found.
 */
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class ImageAltSpecialFieldReader : ImageSpecialFieldReader, IIndexSpecialFieldReader
    {
        #region Properties

        public override string Suffix
        {
            get
            {
                return "_ImgAlt";
            }
        }

        #endregion

        public object GetDefault()
        {
            return "";
        }

        /// <summary>
        /// GetImage validates the arguments, so a blank field or a null wrapper or item throws
        /// before any lookup.
        /// </summary>
        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            var image = GetImage(field, wrapperObject, dataItem);
            return image == null ? "" : (image.AlternativeText).ToString();
        }
    }
}
