/*
 * Indexes the MediaUrl of an image field for fields ending in _ImgUrl, using
 * ImageSpecialFieldReader.GetImage; it gives an empty string when no image is found.
 */
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class ImageUrlSpecialFieldReader : ImageSpecialFieldReader, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_ImgUrl";
            }
        }

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // Argument checks happen in GetImage, so bad input throws from there.
            var image = GetImage(field, wrapperObject, dataItem);

            return image == null ? "" : image.MediaUrl;
        }
    }
}
