/*
 * Exception that names the table and the integer id of a missing record.
 */
namespace Zalrivel.Sitefinity.Utils.Exceptions
{
    public class RecordNotFoundException : System.Exception
    {
        private readonly int _id;
        private readonly string _table = "";

        public RecordNotFoundException(string table, int id)
        {
            _table = table;
            _id = id;
        }

        /// <summary>
        /// Example: table "Orders" and id 5 give "No record was found in Orders with id = 5".
        /// </summary>
        public override string Message => "No record was found in " + _table + " with id = " + _id;
    }
}
