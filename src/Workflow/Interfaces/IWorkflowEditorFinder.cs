/*
 * Finds the User acting as workflow editor for the item with the given id.
 */
using System;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Workflow.Interfaces
{
    public interface IWorkflowEditorFinder
    {
        User GetWorkflowEditor(Guid itemId);
    }
}
