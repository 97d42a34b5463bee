/*
 * Chains a role check onto an optional next toolbox filter. A section or tool stays visible only
 * if the next filter allows it and its role tags match a role of the current user.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Telerik.Sitefinity.DesignerToolbox;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Claims;

namespace Zalrivel.Sitefinity.Utils.ToolboxFilters
{
    public class RoleToolboxFilter : IToolboxFilter
    {
        private readonly IToolboxFilter _next;

        public RoleToolboxFilter(IToolboxFilter next)
        {
            _next = next;
        }

        public bool IsSectionVisible(IToolboxSection section, IToolboxFilterContext context)
        {
            bool shouldShow = true;

            if (_next != null)
            {
                shouldShow = _next.IsSectionVisible(section, context);
            }

            // The short-circuit && skips the role lookup once the next filter has already hidden
            // the section.
            shouldShow = shouldShow && ApplyRoleFilter(section.Tags);

            return shouldShow;
        }

        public bool IsToolVisible(IToolboxItem tool)
        {
            // The non-short-circuit & runs the role check even when the next filter hides the
            // tool; the result is the same either way.
            return (_next == null || _next.IsToolVisible(tool))
                & ApplyRoleFilter(tool.Tags);
        }

        private bool ApplyRoleFilter(ISet<string> tags)
        {
            SitefinityIdentity identity = ClaimsManager.GetCurrentIdentity();

            // With no current identity, role tags are ignored and the item stays visible, as it
            // does when it has no role tags.
            if (identity == null)
            {
                return true;
            }

            // The role is the text after the first colon, so "Role:Editors" gives Editors;
            // matching against the user's roles ignores case.
            IEnumerable<string> itemRoles = tags
                .Where(t => t.StartsWith("role:", StringComparison.InvariantCultureIgnoreCase))
                .Select(t => t.Substring(t.IndexOf(":") + 1));

            if (!itemRoles.Any())
            {
                return true;
            }

            var itemRolesSet = new HashSet<string>(itemRoles, StringComparer.InvariantCultureIgnoreCase);
            return itemRolesSet.Overlaps(identity.Roles.Select(r => r.Name));
        }
    }
}
