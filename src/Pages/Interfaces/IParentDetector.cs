/*
 * Tests whether a page node is a child of the page with the given id.
 */
using System;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages.Interfaces
{
    public interface IParentDetector
    {
        bool IsChild(PageNode child, Guid parentId);
    }
}
