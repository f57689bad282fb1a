/*
 * Builds a tree of cheats keyed by slash-separated group paths. AddCheat splits a cheat's Group on
 * '/', drops empty segments, and walks or creates child groups one segment at a time, storing the
 * cheat in the last group. Each group keeps its full path from the root, and that path drives its
 * Title, equality and hash code. GetGroup follows the same kind of path and returns null at the
 * first missing segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVio.Extensions;

namespace CheatSystem
{
	public class CheatGroup
	{
		#region Contents
		
		private List<ICheat> cheats = new List<ICheat>();
		private List<CheatGroup> children = new List<CheatGroup>();
		
		/// <summary>
		/// Returns the first child with a matching title, or null when none matches.
		/// </summary>
		public CheatGroup this[string value] { get { return children.FirstOrDefault(cg => cg.Title == value); } }
		
		public bool HasCheat(ICheat cheat)
		{
			// The search covers the whole subtree, so a cheat already stored anywhere below is
			// rejected.
			return AllCheats.Contains(cheat);
		}
		public void AddCheat(ICheat cheat)
		{
			if (cheat == null)
			{
				throw new ArgumentNullException("cheat");
			}
			if (HasCheat(cheat))
			{
				throw new InvalidOperationException("Cheat already present.");
			}
			
			// Example: Group "Player//Health/" splits into ["Player", "Health"], so the cheat
			// lands in root→Player→Health. An empty Group puts the cheat directly into this group.
			AddCheat(cheat, cheat.Group.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
		}
		private void AddCheat(ICheat cheat, string[] hierarchy)
		{
			if (hierarchy.Length == 0)
			{
				cheats.Add(cheat);
			}
			else
			{
				var next = this[hierarchy[0]];
				if (next == null)
				{
					// The new child's path is built from this group's path plus the new segment.
					next = new CheatGroup(this.hierarchy.Add(hierarchy[0]));
					children.Add(next);
				}
				next.AddCheat(cheat, hierarchy.SliceToEnd(1));
			}
		}
		
		public CheatGroup GetGroup(params string[] hierarchy)
		{
			if (hierarchy.Length == 0)
			{
				return this;
			}
			
			var next = this[hierarchy[0]];
			
			return
				(next == null) ?
				null :
				next.GetGroup(hierarchy.SliceToEnd(1));
		}
		
		#endregion

		#region Exposed references
		
		private readonly string[] hierarchy;
		
		public string[] Hierarchy
		{
			get
			{
				return hierarchy.Slice(0, hierarchy.Length);
			}
		}
		public string Title
		{
			get
			{
				// A group built with no path, such as a root, has an empty title.
				if (hierarchy.Length == 0)
				{
					return string.Empty;
				}
				return hierarchy[hierarchy.Length - 1];
			}
		}
		
		/// <summary>
		/// Select hands callers a sequence rather than the list itself.
		/// </summary>
		public IEnumerable<ICheat> Cheats { get { return cheats.Select(c => c); } }
		/// <summary>
		/// Depth-first order: this group's own cheats come first, then each child's cheats in
		/// insertion order.
		/// </summary>
		public IEnumerable<ICheat> AllCheats
		{
			get
			{
				foreach (var cheat in cheats)
				{
					yield return cheat;
				}
				foreach (var group in children)
				{
					foreach (var cheat in group.AllCheats)
					{
						yield return cheat;
					}
				}
			}
		}
		
		public IEnumerable<CheatGroup> Subgroups { get { return children.Select(cg => cg); } }
		public IEnumerable<string> SubgroupNames { get { return children.Select(cg => cg.Title); } }
		
		#endregion
		
		#region Constructor

		public CheatGroup(params string[] hierarchy)
		{
			this.hierarchy = hierarchy;
		}
		
		#endregion
		
		#region Hashing
		
		public override bool Equals(object obj)
		{
			return
				(obj != null && obj is CheatGroup) &&
				Hierarchy.SequenceEqual(((CheatGroup)obj).Hierarchy);
		}
		public override int GetHashCode()
		{
			unchecked
			{
				var hash = 17;
				foreach (var part in hierarchy)
				{
					// Example: the path ["A"] gives 17 * 31 + hash("A"). Null parts add 0, and
					// unchecked lets the sum wrap on overflow.
					hash = hash * 31 + (part == null ? 0 : part.GetHashCode());
				}
				return hash;
			}
		}
		
		#endregion
	}
}
