/*
 * Holds a state machine as a start state, a set of accept states and a transition table for each
 * state keyed by d2 values, and compacts that table once, in the constructor. Minimize first
 * merges keys of one state that lead to the same target, then folds equivalent states, and stores
 * both results. Match walks the input recursively and reports how far it got. FindMatchPath runs a
 * recursive search that appends a6 steps as it unwinds, so it reverses the list before returning
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;

internal class Dfa
{
	/// <summary>
	/// Minimize stores the caller's own cb object here after removing folded states from it, so the
	/// caller's object shows those removals too.
	/// </summary>
	private cb acceptStates;

	private int startState;

	/// <summary>
	/// A state with no entry here has no way forward, and both searches give up on it.
	/// </summary>
	private Dictionary<int, Dictionary<d2, int>> transitions;

	public Dfa(int startState, cb acceptStates, Dictionary<int, Dictionary<d2, int>> transitions)
	{
		if (acceptStates == null)
		{
			throw new ArgumentNullException(nameof(acceptStates));
		}
		if (transitions == null)
		{
			throw new ArgumentNullException(nameof(transitions));
		}
		this.SetStartState(startState);
		// Minimize both rewrites and stores the tables and the accept set, so GetTransitions and
		// GetAcceptStates return null until it has run.
		this.Minimize(acceptStates, transitions);
	}

	public cb GetAcceptStates()
	{
		return this.acceptStates;
	}

	private void SetAcceptStates(cb value)
	{
		this.acceptStates = value;
	}

	public List<a6> FindMatchPath(string text, bool caseSensitive)
	{
		// Null is returned when no route reaches an accept state; otherwise the steps arrive last
		// character first, and Reverse puts them in input order.
		List<a6> list = null;
		this.TryFindMatchPath(text, 0, this.GetStartState(), out list, new Stack<int>(), caseSensitive);
		if (list != null)
		{
			list.Reverse();
		}
		return list;
	}

	/// <summary>
	/// Only the start state's own keys are tested, so true means the first character can advance,
	/// not that any text matches.
	/// </summary>
	public bool IsStartCharacter(char c, bool caseSensitive)
	{
		Dictionary<d2, int> value;
		if (this.GetTransitions().TryGetValue(this.GetStartState(), out value))
		{
			foreach (KeyValuePair<d2, int> current in value)
			{
				if (current.Key.a(c, caseSensitive))
				{
					return true;
				}
			}
		}
		return false;
	}

	public DfaMatchType Match(string text, bool caseSensitive)
	{
		return this.Match(text, 0, this.GetStartState(), caseSensitive);
	}

	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", this.GetStartState(), this.GetAcceptStates().a(10));
	}

	public int GetStartState()
	{
		return this.startState;
	}

	private void SetStartState(int value)
	{
		this.startState = value;
	}

	public Dictionary<int, Dictionary<d2, int>> GetTransitions()
	{
		return this.transitions;
	}

	public void SetTransitions(Dictionary<int, Dictionary<d2, int>> value)
	{
		this.transitions = value;
	}

	/// <summary>
	/// Two states with no table count as equivalent before acceptance is even compared; otherwise
	/// they need equal table sizes, the same acceptance, and every key present in both.
	/// </summary>
	private static bool AreStatesEquivalent(cb acceptStates, int state, Dictionary<d2, int> stateTransitions, int otherState, Dictionary<d2, int> otherTransitions)
	{
		if (stateTransitions == null)
		{
			return otherTransitions == null;
		}
		if (otherTransitions == null)
		{
			return false;
		}
		if (stateTransitions.Count != otherTransitions.Count)
		{
			return false;
		}
		if (acceptStates.Contains(state) != acceptStates.Contains(otherState))
		{
			return false;
		}
		foreach (KeyValuePair<d2, int> transition in stateTransitions)
		{
			int otherTarget;
			if (!otherTransitions.TryGetValue(transition.Key, out otherTarget))
			{
				return false;
			}
			// Differing targets still pass when each state loops to itself on that key, e.g. state
			// 3 going to 3 and state 5 going to 5.
			if (transition.Value != otherTarget && (state != transition.Value || otherState != otherTarget))
			{
				return false;
			}
		}
		return true;
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
	private bool TryFindMatchPath(string text, int index, int state, out List<a6> path, Stack<int> visitedStates, bool caseSensitive)
	{
		path = null;
		char? ch = null;
		if (text != null && index < text.Length)
		{
			ch = text[index];
		}

		// Reaching an accept state just as the input runs out ends this branch with an empty list
		// that outer calls then append to.
		if (!ch.HasValue && this.GetAcceptStates().Contains(state))
		{
			path = new List<a6>();
			return true;
		}

		bool pushed = false;
		// Past the end of the input every transition is followed without using up a character, so
		// only those states go on the stack; a repeat is a cycle and fails that branch.
		if (!ch.HasValue)
		{
			if (visitedStates.Contains(state))
			{
				return false;
			}
			visitedStates.Push(state);
			pushed = true;
		}

		try
		{
			bool found = false;
			d2 chosenClass = null;
			Dictionary<d2, int> stateTransitions;
			if (!this.GetTransitions().TryGetValue(state, out stateTransitions))
			{
				return found;
			}

			int matchCount = 0;
			foreach (KeyValuePair<d2, int> transition in stateTransitions)
			{
				// With no character left, every key is tried.
				if (ch.HasValue && !transition.Key.a(ch.Value, caseSensitive))
				{
					continue;
				}

				List<a6> subPath;
				if (!this.TryFindMatchPath(text, index + 1, transition.Value, out subPath, visitedStates, caseSensitive))
				{
					continue;
				}

				matchCount++;
				// Each successful sub-path is non-null, so path is null only for the first
				// success. After that the shorter list is kept and the longer one is passed to
				// MergePaths as the other list, with ties keeping the earlier one. For example,
				// with a 3-step result followed by a 2-step one, MergePaths(second, first) runs
				// and the 2-step list becomes path.
				if (path == null || subPath == null)
				{
					path = subPath;
					chosenClass = transition.Key;
				}
				else if (subPath.Count >= path.Count)
				{
					MergePaths(path, subPath);
				}
				else
				{
					MergePaths(subPath, path);
					path = subPath;
					chosenClass = transition.Key;
				}
				found = true;
			}

			if (!found)
			{
				return found;
			}

			if (path == null)
			{
				path = new List<a6>();
			}

			if (ch.HasValue)
			{
				// When chosenClass.p() is true, the step records chosenClass.a(0).c() instead of
				// the input character.
				if (chosenClass.p())
				{
					path.Add(new a6(this, state, chosenClass.a(0).c(), chosenClass));
				}
				else
				{
					path.Add(new a6(this, state, ch.Value, chosenClass));
				}
			}
			else if (chosenClass.p() && matchCount == 1)
			{
				path.Add(new a6(this, state, chosenClass, true));
			}
			else
			{
				path.Add(new a6(this, state, chosenClass));
			}
			return found;
		}
		finally
		{
			// The pop happens only if this call pushed, so sibling branches see the stack as it
			// was before.
			if (pushed)
			{
				visitedStates.Pop();
			}
		}
	}

	private void Minimize(cb acceptStates, Dictionary<int, Dictionary<d2, int>> transitions)
	{
		// Keys of one state that share a target are joined: the first key seen for a target is
		// kept, and each later one is combined by calling r() on the stored key and c on the
		// result.
		Dictionary<int, Dictionary<d2, int>> mergedTransitions = new Dictionary<int, Dictionary<d2, int>>();
		foreach (KeyValuePair<int, Dictionary<d2, int>> stateEntry in transitions)
		{
			Dictionary<int, d2> classesByTarget = new Dictionary<int, d2>();
			foreach (KeyValuePair<d2, int> transition in stateEntry.Value)
			{
				d2 characterClass;
				if (classesByTarget.TryGetValue(transition.Value, out characterClass))
				{
					characterClass = characterClass.r();
					characterClass.c(transition.Key);
				}
				else
				{
					characterClass = transition.Key;
				}
				classesByTarget[transition.Value] = characterClass;
			}

			// Equal counts mean no two keys shared a target, so the original table object is
			// reused.
			if (classesByTarget.Count == stateEntry.Value.Count)
			{
				mergedTransitions[stateEntry.Key] = stateEntry.Value;
			}
			else
			{
				Dictionary<d2, int> stateTransitions = new Dictionary<d2, int>();
				foreach (KeyValuePair<int, d2> entry in classesByTarget)
				{
					stateTransitions[entry.Value] = entry.Key;
				}
				mergedTransitions[stateEntry.Key] = stateTransitions;
			}
		}

		// Each pair with state less than otherState is compared. On a match, state maps to
		// otherState, or to whatever otherState already maps to; a later match for the same state
		// overwrites the earlier one.
		Dictionary<int, int> replacements = new Dictionary<int, int>();
		foreach (int state in mergedTransitions.Keys)
		{
			foreach (int otherState in mergedTransitions.Keys)
			{
				if (otherState <= state)
				{
					continue;
				}
				if (!AreStatesEquivalent(acceptStates, state, mergedTransitions[state], otherState, mergedTransitions[otherState]))
				{
					continue;
				}
				int replacement = otherState;
				if (replacements.ContainsKey(replacement))
				{
					replacement = replacements[replacement];
				}
				replacements[state] = replacement;
			}
		}

		List<d2> redirectedClasses = new List<d2>();
		// For each entry, the state in the value loses its table and its acceptance, and
		// transitions into it are pointed at the key; e.g. with 2→7, state 7 is dropped and edges
		// to 7 now go to 2.
		foreach (KeyValuePair<int, int> replacement in replacements)
		{
			mergedTransitions.Remove(replacement.Value);
			acceptStates.Remove(replacement.Value);
			foreach (Dictionary<d2, int> stateTransitions in mergedTransitions.Values)
			{
				// Matching keys are gathered first and reassigned afterwards, so the table is not
				// changed while it is being enumerated.
				redirectedClasses.Clear();
				foreach (KeyValuePair<d2, int> transition in stateTransitions)
				{
					if (transition.Value == replacement.Value)
					{
						redirectedClasses.Add(transition.Key);
					}
				}
				foreach (d2 characterClass in redirectedClasses)
				{
					stateTransitions[characterClass] = replacement.Key;
				}
			}
		}

		this.SetAcceptStates(acceptStates);
		this.SetTransitions(mergedTransitions);
	}

	private DfaMatchType Match(string text, int index, int state, bool caseSensitive)
	{
		Dictionary<d2, int> stateTransitions;
		// At the end of the input, a non-accept state gives PartialMatch, an accept state with no
		// transitions gives MatchTerminal, and an accept state that could continue gives Match.
		if (text == null || index >= text.Length)
		{
			if (!this.GetAcceptStates().Contains(state))
			{
				return DfaMatchType.PartialMatch;
			}
			if (!this.GetTransitions().TryGetValue(state, out stateTransitions) || stateTransitions == null || stateTransitions.Count == 0)
			{
				return DfaMatchType.MatchTerminal;
			}
			return DfaMatchType.Match;
		}

		DfaMatchType result = DfaMatchType.NoMatch;
		if (!this.GetTransitions().TryGetValue(state, out stateTransitions))
		{
			return result;
		}

		foreach (KeyValuePair<d2, int> transition in stateTransitions)
		{
			if (!transition.Key.a(text[index], caseSensitive))
			{
				continue;
			}
			DfaMatchType childResult = this.Match(text, index + 1, transition.Value, caseSensitive);
			// The first Match or MatchTerminal from any branch wins at once; PartialMatch is kept
			// only as a fallback over NoMatch.
			if (childResult == DfaMatchType.Match || childResult == DfaMatchType.MatchTerminal)
			{
				return childResult;
			}
			if (childResult == DfaMatchType.PartialMatch)
			{
				result = DfaMatchType.PartialMatch;
			}
		}
		return result;
	}

	/// <summary>
	/// Each target step with a() false and h() true looks forward in other for a step with h() true
	/// and an equal d(). The search starts at the index of the previous counterpart, or at i for
	/// the first one, and a step with no counterpart gets b(true); the start index never moves
	/// backwards.
	/// </summary>
	private static void MergePaths(List<a6> target, List<a6> other)
	{
		if (target == null || other == null)
		{
			return;
		}

		int lastMatchIndex = -1;
		for (int i = 0; i < target.Count; i++)
		{
			if (target[i].a() || !target[i].h())
			{
				continue;
			}

			int otherIndex = lastMatchIndex;
			if (otherIndex == -1)
			{
				otherIndex = i;
			}

			bool found = false;
			for (; otherIndex < other.Count; otherIndex++)
			{
				if (other[otherIndex].h() && target[i].d() == other[otherIndex].d())
				{
					found = true;
					break;
				}
			}

			if (found)
			{
				lastMatchIndex = otherIndex;
			}
			else
			{
				target[i].b(true);
			}
		}
	}
}
