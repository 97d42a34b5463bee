/*
 * View model carrying the index installer definitions that the installer widget's Index view
 * displays.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Mvc.Model.ZalrivelIndexInstaller
{
    public class IndexModel
    {
        public IList<IIndexInstallerDefinition> Definitions { get; set; }
    }
}
