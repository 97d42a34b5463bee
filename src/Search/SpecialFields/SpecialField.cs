/*
 * A plain pair of an integer field type and a field name, with no behavior.
 */
namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class SpecialField
    {
        public int FieldType { get; set; }
        public string FieldName { get; set; }
    }
}
