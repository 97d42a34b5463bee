/*
 * Resolves the site a request belongs to. Backend paths, which start with /sitefinity/ or /sf/ in
 * any letter case, read the site from the sf_site cookie; every other request uses the current
 * MultisiteContext's site.
 */
using System;
using System.Linq;
using System.Web;
using Zalrivel.Sitefinity.Utils.Multisite.Interfaces;
using Telerik.Sitefinity.Multisite;
using Telerik.Sitefinity.Multisite.Model;
using Telerik.Sitefinity.Services;

namespace Zalrivel.Sitefinity.Utils.Multisite
{

	public class CurrentSiteFinder : ICurrentSiteFinder
	{
		private readonly HttpContextBase _httpContext;

		public CurrentSiteFinder(HttpContextBase httpContext)
		{
			_httpContext = httpContext;
		}

		public ISite FindCurrentSite()
		{
			var url = _httpContext.Request.Url.AbsolutePath.ToLower();

			if (url.StartsWith("/sitefinity/") || url.StartsWith("/sf/"))
			{
				return FromCookie();
			}
			
			return (SystemManager.CurrentContext as MultisiteContext).CurrentSite;
		}

		private ISite FromCookie()
		{
			var multisiteContext = SystemManager.CurrentContext as MultisiteContext;
			var siteCookie = _httpContext.Request.Cookies["sf_site"];
			

			// With no cookie, the site flagged IsDefault is used, or null if none is.
			if (siteCookie == null)
			{
				return multisiteContext.GetSites().Where(x => x.IsDefault).FirstOrDefault();
			}

			var siteId = siteCookie.Value;
			
			// A cookie that is present but blank gives null rather than the default site.
			if (string.IsNullOrWhiteSpace(siteId))
			{
				return null;
			}
			// Guid.Parse throws FormatException for a value that is not a GUID; a well-formed but
			// unknown id gives null.
			var id = Guid.Parse(siteId);

		    return multisiteContext.GetSites().Where(x => x.Id == id).FirstOrDefault();
		}
	}
}
