/*
 * Contract mapping a dynamic module's CLR type to a provider name string.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
	public interface IDefaultDynamicModuleProviderNameReader
	{
		string GetDefaultProviderName(Type dynamicModuleType);
	}
}
