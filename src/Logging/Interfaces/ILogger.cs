/*
 * Single-method contract for logging an Exception; the obsolete attribute flags each use with a
 * warning.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Logging.Interfaces
{
    [System.Obsolete("Use Telerik.Sitefinity.Abstractions.Log class instead")]
    public interface ILogger
	{
		void LogException(Exception ex);
	}
}
