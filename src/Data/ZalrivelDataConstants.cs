/*
 * Holds the namespace prefix under which Sitefinity places dynamic module content types.
 */
namespace Zalrivel.Sitefinity.Utils.Data
{
	public class ZalrivelDataConstants
	{
		public const string DynamicModuleTypePrefix = "Telerik.Sitefinity.DynamicTypes.Model";
	}
}
