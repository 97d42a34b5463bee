/*
 * Writes an exception's full ToString text, stack trace included, under Sitefinity's error log
 * policy; a null exception is rejected.
 */
using System;
using Zalrivel.Sitefinity.Utils.Logging.Interfaces;
using Telerik.Sitefinity.Abstractions;

namespace Zalrivel.Sitefinity.Utils.Logging
{
	[Obsolete("Use Telerik.Sitefinity.Abstractions.Log class instead")]
    public class SitefinityLogger : ILogger
    {
        public void LogException(Exception ex)
        {
			if (ex == null)
			{
				throw new ArgumentNullException("ex");
			}

			Log.Write(ex.ToString(), ConfigurationPolicy.ErrorLog);
        }
    }
}
