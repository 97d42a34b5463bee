/*
 * Obsolete contract: one method that maps an HTML string to a string.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
	[Obsolete("Use Telerik.Sitefinity.Modules.GenericContent.DynamicLinksParser instead")]
	public interface IDynamicLinksParserWrapper
	{
		string Apply(string html);
	}
}
