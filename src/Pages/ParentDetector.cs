/*
 * Decides whether a page lies under a given ancestor by walking up its Parent chain. Parents are
 * kept per child id in an instance dictionary that is filled with a whole set of siblings at once,
 * so later lookups for those siblings skip the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages
{
	public class ParentDetector : IParentDetector
	{
		private readonly IPageManagerWrapper _pageManager;

		public ParentDetector(IPageManagerWrapper pageManager)
		{
			if (pageManager == null)
			{
				throw new ArgumentNullException("pageManager");
			}

			_pageManager = pageManager;
		}

		public bool IsChild(PageNode child, Guid parentId)
		{
			if (child == null)
			{
				throw new ArgumentNullException("child");
			}

			if (parentId == Guid.Empty)
			{
				throw new ArgumentException("Invalid parentId");
			}

			// A page counts as under itself, so passing its own id returns true.
			if (child.Id == parentId)
			{
				return true;
			}

			var parent = GetParent(child);

			// if this is true, no more parents
			if (parent == null)
			{
				return false;
			}

			// The walk continues from the parent, one level per call, until an id matches or a
			// root is reached.
			return parent.Id == parentId ? true : IsChild(child.Parent, parentId);
		}

		private IDictionary<Guid, PageNode> _parentCache { get; set; }

		private PageNode GetParent(PageNode child)
		{
			if (_parentCache == null)
			{
				_parentCache = new Dictionary<Guid, PageNode>();
			}

			if (!_parentCache.ContainsKey(child.Id))
			{
				var parent = child.Parent;

				if (parent == null)
				{
					// A root page is stored with a null parent so it is not looked up again.
					_parentCache[child.Id] = null;
					return null;
				}

				// One query fetches the ids of every child of this parent, and each of them that
				// is not yet cached gets this parent.
				var idsOfParentChildren = _pageManager.GetPageNodes().Where(x => x.ParentId == parent.Id).Select(x => x.Id).ToList();

				foreach (var id in idsOfParentChildren)
				{
					if (!_parentCache.ContainsKey(id))
					{
						_parentCache[id] = parent;
					}
				}
			}

			return _parentCache[child.Id];
		}
	}
}
