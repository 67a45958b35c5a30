/*
 * Steps through matches of a search term under a scope node of a tree, one match per request. A
 * new scope or term, with the term compared ordinally and case-sensitively, gathers every matching
 * element that EnumerateChildren yields into a list held in SearchState. Later requests with the
 * same pair move a wrapping cursor forward or back through that list. Each response carries the
 * list size and one entry mapping the current index to its item id. Subclasses supply the tree
 * walk, the match test and the id mapping; the simple variants take these as delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CynoNor.DiagnosticsSupport;

internal record TreeSearchRequest<TItemId>(
	TItemId ScopeNodeId,
	string SearchTerm,
	bool Forward);

internal record TreeSearchResponse<TItemId>(
	int SearchResultsCount,
	IReadOnlyDictionary<int, TItemId> CurrentSearchResults)
{
	/// <summary>
	/// Returned when the scope node is missing, no match exists or none remains.
	/// </summary>
	public static readonly TreeSearchResponse<TItemId> Empty = new(0, new Dictionary<int, TItemId>());
}

internal abstract class TreeSearchProcessor<TElement, TItemId>
	where TElement : class
	where TItemId : IEquatable<TItemId>
{
	/// <summary>
	/// Null before the first search or after a scope that could not be resolved.
	/// </summary>
	private SearchState? _searchState;

	private sealed class SearchState
	{
		private readonly List<TElement> _foundItemsWithinScope;
		private readonly TreeSearchProcessor<TElement, TItemId> _processor;

		public SearchState(TreeSearchProcessor<TElement, TItemId> processor, TreeSearchRequest<TItemId> request, List<TElement> found)
		{
			_processor = processor;
			Request = request;
			_foundItemsWithinScope = found;
		}

		public TreeSearchRequest<TItemId> Request { get; }

		/// <summary>
		/// Starts at 0, so the first forward response of a new search is the first match.
		/// </summary>
		private int CurrentIndex { get; set; }

		public int Count => _foundItemsWithinScope.Count;

		public TItemId? CurrentNodeId { get; private set; }

		public TreeSearchResponse<TItemId>? GetNext(Func<TElement, bool> skipElement)
		{
			// Example: with 3 matches and the cursor at 1, it tries 2, 0, then 1 and stops, so the
			// starting match is tried last; skipped matches return null and keep looping, while an
			// out-of-range index, as with an empty list, returns Empty at once.
			var startIndex = CurrentIndex;
			do
			{
				++CurrentIndex;
				if (CurrentIndex >= _foundItemsWithinScope.Count)
					CurrentIndex = 0;
				if (TryGetFromIndex(CurrentIndex, skipElement) is { } ret)
					return ret;
			}
			while (CurrentIndex != startIndex);

			return TreeSearchResponse<TItemId>.Empty;
		}

		public TreeSearchResponse<TItemId>? GetPrevious(Func<TElement, bool> skipElement)
		{
			var startIndex = CurrentIndex;
			do
			{
				// Going back from 0 wraps to the last match, which is how a new backward search
				// starts at the end.
				--CurrentIndex;
				if (CurrentIndex < 0)
					CurrentIndex = _foundItemsWithinScope.Count - 1;
				if (TryGetFromIndex(CurrentIndex, skipElement) is { } ret)
					return ret;
			}
			while (CurrentIndex != startIndex);

			return TreeSearchResponse<TItemId>.Empty;
		}

		public TreeSearchResponse<TItemId>? GetCurrent()
			=> TryGetFromIndex(CurrentIndex, null);

		private TreeSearchResponse<TItemId>? TryGetFromIndex(int index, Func<TElement, bool>? skipElement)
		{
			// CurrentNodeId changes only when a match is returned.
			if (index < _foundItemsWithinScope.Count && index >= 0)
			{
				var node = _foundItemsWithinScope[index];
				if (skipElement is not null && skipElement(node))
					return null;
				var itemId = _processor.GetItemId(node);
				CurrentNodeId = itemId;
				return new TreeSearchResponse<TItemId>(
					_foundItemsWithinScope.Count,
					new Dictionary<int, TItemId> { [index] = itemId });
			}

			return TreeSearchResponse<TItemId>.Empty;
		}

		public void ReleaseItems()
		{
			_foundItemsWithinScope.Clear();
		}
	}

	/// <summary>
	/// The same scope and term as the last search step to the next match (the previous one, going
	/// back) among those found then, stepping over any that no longer match; another scope or term
	/// searches anew, from the first match (the last, going back).
	/// </summary>
	public TreeSearchResponse<TItemId> PerformSearch(TreeSearchRequest<TItemId> request)
	{
		// Used as the skip test, so matches that no longer satisfy the term are stepped over.
		bool NoLongerMatches(TElement element) => !Predicate(element, request.SearchTerm);

		if (_searchState is { } state
			&& state.Request.ScopeNodeId.Equals(request.ScopeNodeId)
			&& state.Request.SearchTerm == request.SearchTerm)
		{
			return (request.Forward ? state.GetNext(NoLongerMatches) : state.GetPrevious(NoLongerMatches)) ?? TreeSearchResponse<TItemId>.Empty;
		}

		Reset();
		_searchState = null;
		if (!TryGetElementNode(request.ScopeNodeId, out var root) || root is null)
			return TreeSearchResponse<TItemId>.Empty;

		_searchState = state = new SearchState(this, request,
			EnumerateChildren(root).Where(element => Predicate(element, request.SearchTerm)).ToList());
		// A new forward search reads index 0 without the skip test, because the list was just
		// filtered.
		return (request.Forward ? state.GetCurrent() : state.GetPrevious(NoLongerMatches)) ?? TreeSearchResponse<TItemId>.Empty;
	}

	/// <summary>
	/// Case-insensitive ordinal match; null text never matches.
	/// </summary>
	protected static bool SearchContains(string? text, string searchTerm) =>
		text?.Contains(searchTerm, StringComparison.OrdinalIgnoreCase) == true;

	protected abstract IEnumerable<TElement> EnumerateChildren(TElement root);

	protected abstract bool Predicate(TElement element, string requestSearchTerm);

	protected abstract TItemId GetItemId(TElement element);

	protected abstract bool TryGetElementNode(TItemId nodeId, out TElement? element);

	public void Reset()
	{
		_searchState?.ReleaseItems();
	}
}

internal class SimpleTreeSearchProcessor<TElement, TItemId> : TreeSearchProcessor<TElement, TItemId>
	where TElement : class, IEquatable<TElement>
	where TItemId : IEquatable<TItemId>
{
	private Func<TElement, IEnumerable<TElement>> _enumerator;
	private Func<TElement, string, bool> _predicate;
	private Func<TItemId, TElement?> _nodeResolver;
	private Func<TElement, TItemId> _itemIdResolver;

	public SimpleTreeSearchProcessor(
		Func<TElement, IEnumerable<TElement>> enumerator,
		Func<TElement, string, bool> predicate,
		Func<TItemId, TElement?> nodeResolver,
		Func<TElement, TItemId> itemIdResolver)
	{
		_enumerator = enumerator;
		_predicate = predicate;
		_nodeResolver = nodeResolver;
		_itemIdResolver = itemIdResolver;
	}

	protected override IEnumerable<TElement> EnumerateChildren(TElement root) =>
		_enumerator(root);

	protected override bool Predicate(TElement element, string requestSearchTerm) =>
		_predicate(element, requestSearchTerm);

	protected override bool TryGetElementNode(TItemId nodeId, out TElement? element)
	{
		element = _nodeResolver(nodeId);
		// Always reports success; a null from the resolver is caught by the null-root check in
		// PerformSearch and gives Empty.
		return true;
	}

	protected override TItemId GetItemId(TElement element) =>
		_itemIdResolver(element);
}

/// <summary>
/// Elements serve as their own ids, so both resolvers are the identity.
/// </summary>
internal sealed class SimpleTreeSearchProcessor<TElement>(
	Func<TElement, IEnumerable<TElement>> enumerator,
	Func<TElement, string, bool> predicate)
	: SimpleTreeSearchProcessor<TElement, TElement>(
		enumerator,
		predicate,
		e => e,
		e => e)
	where TElement : class, IEquatable<TElement>;
