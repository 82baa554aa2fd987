/*
 * Matches a tokenized path against a tree of IPathCompliant nodes, starting from a given node, and
 * hands each node where the path ends to a found callback. The path lives in a field while a
 * recursive walk consumes one token per step. Parent, first-parent and root tokens climb the
 * hierarchy, an empty token searches the whole subtree, and a tag token must match the current
 * node before its children are searched. Optional hooks run before each climb or descent.
 */
using System;
using UnityEngine;

namespace Cyrotor.Path
{
	public class PathNavigator<T> where T : IPathCompliant<T>
	{
		private Path<T> path;

		/// <summary>
		/// Called for each node where the path ends; returning Break stops the remaining sibling
		/// searches.
		/// </summary>
		private System.Func<T, PathNavigator<T>.Result> foundFunction;

		private System.Action<T, int> beforeMoveToChildrenFunction;

		private System.Action<T, int> beforeMoveToParentFunction;

		/// <summary>
		/// When true, a node's ModifierForward can block climbing (ChildrenOnly) or descending into
		/// children (ParentOnly).
		/// </summary>
		private bool respectModifierForward;

		#region Constructors 

		public PathNavigator(System.Func<T, PathNavigator<T>.Result> foundFunction, bool respectModifierForward)
		{
			this.foundFunction = foundFunction;
			this.respectModifierForward = respectModifierForward;
		}

		public PathNavigator(System.Func<T, PathNavigator<T>.Result> foundFunction, System.Action<T, int> beforeMoveToChildrenFunction, System.Action<T, int> beforeMoveToParentFunction, bool respectModifierForward)
		{
			this.foundFunction = foundFunction;
			this.beforeMoveToChildrenFunction = beforeMoveToChildrenFunction;
			this.beforeMoveToParentFunction = beforeMoveToParentFunction;
			this.respectModifierForward = respectModifierForward;
		}

		#endregion
		#region Method

		/// <summary>
		/// The path stays in a field for the whole recursion, so calling this again on the same
		/// instance from inside a callback replaces the path of the walk in progress.
		/// </summary>
		public void Traverse(T current, Path<T> path, int index)
		{
			this.path = path;
			this.Traverse(current, index);
		}

		protected virtual PathNavigator<T>.Result Traverse(T current, int pathIndex)
		{
			// A path made of one empty token matches the starting node itself without walking.
			if (this.path.Length == 1 && this.path[0].IsNullOrEmpty)
			{
				return this.Found(current);
			}

			// Parent token: it is consumed here and the walk moves one level up; with no parent
			// this branch ends as Continue.
			if (this.path.ContainsAt(Path<T>.Parent, pathIndex))
			{
				if (this.respectModifierForward && current.ModifierForward == ModifierForwardType.ChildrenOnly)
				{
					return PathNavigator<T>.Result.Continue;
				}

				pathIndex++;
				// Unlike the first-parent and root branches, this hook receives the index already
				// advanced past the token.
				this.BeforeMoveToParent(current, pathIndex);
				if (current.Parent != null)
				{
					if (pathIndex == this.path.Length)
					{
						return this.Found(current.Parent);
					}
					return this.Traverse(current.Parent, pathIndex);
				}
			}
			else if (this.path.ContainsAt(Path<T>.FirstParent, pathIndex))
			{
				if (pathIndex == this.path.Length - 1)
				{
					return this.Found(current);
				}

				// The climb stops at the first node whose tags satisfy the following token: the
				// index moves past the first-parent token and that token is checked on this same
				// node. Otherwise the walk goes up with the index unchanged, so a matching
				// grandparent is reached after two climbs.
				if (this.path.ValidateTagsAt(current.Tags, pathIndex + 1))
				{
					pathIndex++;
					return this.Traverse(current, pathIndex);
				}
				if (this.respectModifierForward == false || current.ModifierForward != ModifierForwardType.ChildrenOnly)
				{
					this.BeforeMoveToParent(current, pathIndex);
					if (current.Parent != null)
					{
						return this.Traverse(current.Parent, pathIndex);
					}
				}
			}
			else if (this.path.ContainsAt(Path<T>.Root, pathIndex))
			{
				// Root token: climb with the same index until a node without a parent is reached,
				// then resume the path on that node.
				if (current.Parent == null)
				{
					if (pathIndex == this.path.Length - 1)
					{
						return this.Found(current);
					}

					pathIndex++;
					return this.Traverse(current, pathIndex);
				}
				else if (this.respectModifierForward == false || current.ModifierForward != ModifierForwardType.ChildrenOnly)
				{
					this.BeforeMoveToParent(current, pathIndex);
					return this.Traverse(current.Parent, pathIndex);
				}
			}
			else // this is a real tag
			{
				// An empty tag token means any depth: every child is walked with the same index,
				// which searches the whole subtree, and afterwards the path continues on the
				// current node itself.
				if (this.path[pathIndex].IsNullOrEmpty)
				{
					if (respectModifierForward == true && current.ModifierForward == ModifierForwardType.ParentOnly)
					{
						// explicit : we do not want to travel children
					}
					else
					{
						this.BeforeMoveToChildren(current, pathIndex);
						for (int i = 0; i < current.Children.Count; i++)
						{
							if (this.Traverse(current.Children[i], pathIndex) == Result.Break)
							{
								return Result.Break;
							}
						}
					}

					if (pathIndex == this.path.Length - 1)
					{
						return this.Found(current);
					}

					pathIndex++;
					return this.Traverse(current, pathIndex);
				}
				else
				{
					// A node whose tags do not match ends this branch as Continue, and its
					// children are not searched.
					if (this.path.ValidateTagsAt(current.Tags, pathIndex))
					{
						if (pathIndex == this.path.Length - 1)
						{
							return this.Found(current);
						}

						pathIndex++;

						// parents, direct parents & root can follow a tag, to enable further navigation through the hierarchy
						if (this.path.ContainsAt(Path<T>.Parent, pathIndex))
						{
							return this.Traverse(current, pathIndex);
						}
						else if (this.path.ContainsAt(Path<T>.FirstParent, pathIndex))
						{
							return this.Traverse(current, pathIndex);
						}
						else if (this.path.ContainsAt(Path<T>.Root, pathIndex))
						{
							return this.Traverse(current, pathIndex);
						}
						else // this is a real tag
						{
							if (respectModifierForward == true && current.ModifierForward == ModifierForwardType.ParentOnly)
							{
								// explicit : we do not want to travel children
							}
							else
							{
								this.BeforeMoveToChildren(current, pathIndex);
								for (int i = 0; i < current.Children.Count; i++)
								{
									if (this.Traverse(current.Children[i], pathIndex) == Result.Break)
									{
										return Result.Break;
									}
								}
								return PathNavigator<T>.Result.Continue;
							}
						}
					}

				}
			}
			return PathNavigator<T>.Result.Continue;
		}

		/// <summary>
		/// Without a found callback every match is ignored and the walk never breaks.
		/// </summary>
		protected virtual PathNavigator<T>.Result Found(T current)
		{
			if (this.foundFunction != null)
			{
				return this.foundFunction(current);
			}
			return PathNavigator<T>.Result.Continue;
		}

		protected virtual void BeforeMoveToParent(T current, int pathIndex)
		{
			if (this.beforeMoveToParentFunction != null)
			{
				this.beforeMoveToParentFunction(current, pathIndex);
			}
		}

		protected virtual void BeforeMoveToChildren(T current, int pathIndex)
		{
			if (this.beforeMoveToChildrenFunction != null)
			{
				this.beforeMoveToChildrenFunction(current, pathIndex);
			}
		}

		#endregion
		#region Enum

		public enum Result
		{
			Continue = 0,
			Break
		}

		#endregion
	}
}
