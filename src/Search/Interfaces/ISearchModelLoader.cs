/*
 * Maps search results to models, either filling one given model from an IDocument, or building a
 * list from a result set. The new() constraint lets SelectModels create each T itself.
 */
using System.Collections.Generic;
using Telerik.Sitefinity.Services.Search.Data;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface ISearchModelLoader
    {
        void LoadModel<T>(T model, IDocument document) where T : class;
        IList<T> SelectModels<T>(IResultSet results) where T : class, new();
    }
}
