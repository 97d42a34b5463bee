/*
 * Exposes Sitefinity's design-mode flag and the current request's handler as a WebForms Page.
 */
using System;
using Telerik.Sitefinity.Services;
using System.Web.UI;
using Zalrivel.Sitefinity.Utils.SitefinitySystem.Interfaces;

namespace Zalrivel.Sitefinity.Utils.SitefinitySystem
{
    [Obsolete("Use sitefinity manager instead.")]
    public class SystemManagerWrapper : ISystemManagerWrapper
    {
        public bool IsDesignMode => SystemManager.IsDesignMode;

        /// <summary>
        /// The cast throws InvalidCastException when the handler is not a Page, such as an MVC
        /// handler.
        /// </summary>
        public Page CurrentPage => (Page)SystemManager.CurrentHttpContext.CurrentHandler;
    }
}
