/*
 * Puts a Sitefinity DynamicLinksParser, built once per wrapper with both constructor flags set to
 * true, behind an interface whose Apply passes HTML straight through to it.
 */
using System;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Telerik.Sitefinity.Modules.GenericContent;

namespace Zalrivel.Sitefinity.Utils.Data
{
	[Obsolete("Use Telerik.Sitefinity.Modules.GenericContent.DynamicLinksParser instead")]
	public class DynamicLinksParserWrapper : IDynamicLinksParserWrapper
	{
		private readonly DynamicLinksParser _parser;

		public DynamicLinksParserWrapper()
		{
			_parser = new DynamicLinksParser(
				true,
				true
			);
		}

		public string Apply(string html)
		{
			return _parser.Apply(html);
		}
	}
}
