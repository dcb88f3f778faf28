/*
 * Models one state of a mask's transition table: Id selects this state's entry in the dictionary
 * from Automaton.b(), which maps each d2 key to a target state id. Classification properties scan
 * that table once and cache the answer in nullable fields. CanAccept tests this state's own keys,
 * while CanAcceptNext tests the keys of the states they lead to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Markup;

internal class MaskState
{
	private char literalChar;

	private bool? hasNextTransitions;

	private bool? isSimple;

	private bool? isFixedCharacter;

	private d2 transition;

	private v automaton;

	private bool hasLiteralChar;

	private bool isEditable;

	private int id;

	public char Character
	{
		get
		{
			// A literal character wins; otherwise a fixed state takes its character from the
			// stored transition, and any other state yields '\0'.
			if (HasLiteralChar)
			{
				return literalChar;
			}
			if (IsFixedCharacter)
			{
				return transition.a(0).c();
			}
			return '\0';
		}
	}

	public v Automaton
	{
		get
		{
			return automaton;
		}
		private set
		{
			automaton = value;
		}
	}

	public bool IsLiteral
	{
		get
		{
			// An editable state is never literal, even when it carries a literal character.
			if (IsEditable)
			{
				return false;
			}
			if (HasLiteralChar)
			{
				return true;
			}
			return IsFixedCharacter;
		}
	}

	public bool HasLiteralChar
	{
		get
		{
			return hasLiteralChar;
		}
		private set
		{
			hasLiteralChar = value;
		}
	}

	public bool HasNextTransitions
	{
		get
		{
			if (!hasNextTransitions.HasValue)
			{
				hasNextTransitions = false;
				// True only when some target state has a non-empty entry of its own; a target with
				// no entry or a null map is a dead end.
				if (Automaton.b().TryGetValue(Id, out var transitions))
				{
					foreach (KeyValuePair<d2, int> transitionEntry in transitions)
					{
						if (!Automaton.b().TryGetValue(transitionEntry.Value, out var nextTransitions))
						{
							continue;
						}
						if (nextTransitions == null)
						{
							continue;
						}
						if (nextTransitions.Count != 0)
						{
							hasNextTransitions = true;
							break;
						}
					}
				}
			}
			return hasNextTransitions.Value;
		}
	}

	public bool IsEditable
	{
		get
		{
			return isEditable;
		}
		set
		{
			isEditable = value;
		}
	}

	public bool IsSimple
	{
		get
		{
			if (!isSimple.HasValue)
			{
				isSimple = true;
				// Stays true unless the state has exactly one outgoing entry; then it depends on
				// p() of the stored transition, not of that entry's key.
				if (Automaton.b().TryGetValue(Id, out var transitions) && 1 == transitions.Count)
				{
					isSimple = !transition.p();
				}
			}
			return isSimple.Value;
		}
	}

	public bool IsFixedCharacter
	{
		get
		{
			if (!isFixedCharacter.HasValue)
			{
				isFixedCharacter = false;
				if (Automaton.b().TryGetValue(Id, out var transitions))
				{
					bool sawTransition = false;
					foreach (KeyValuePair<d2, int> transitionEntry in transitions)
					{
						// Self-loops are skipped; the result is p() of the single other
						// transition, and a second non-loop transition forces false. For {x→Id,
						// y→5} it is p() of y.
						if (transitionEntry.Value == Id)
						{
							continue;
						}
						if (!sawTransition)
						{
							sawTransition = true;
							isFixedCharacter = transitionEntry.Key.p();
						}
						else
						{
							isFixedCharacter = false;
							break;
						}
					}
				}
			}
			return isFixedCharacter.Value;
		}
	}

	public bool CanAccept(char character, bool option)
	{
		if (Automaton.b().TryGetValue(Id, out var transitions))
		{
			foreach (KeyValuePair<d2, int> transitionEntry in transitions)
			{
				if (transitionEntry.Key.a(character, option))
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}

	public bool CanAcceptNext(char character, bool option)
	{
		if (Automaton.b().TryGetValue(Id, out var transitions))
		{
			bool result = false;
			foreach (KeyValuePair<d2, int> transitionEntry in transitions)
			{
				if (!Automaton.b().TryGetValue(transitionEntry.Value, out var nextTransitions))
				{
					continue;
				}
				// Only the targets' keys are tested, never this state's own, and the first match
				// returns.
				foreach (KeyValuePair<d2, int> nextTransitionEntry in nextTransitions)
				{
					if (nextTransitionEntry.Key.a(character, option))
					{
						result = true;
						return result;
					}
				}
			}
		}
		return false;
	}

	public MaskState(v automaton, int id, d2 transition)
	{
		// Both checks let the members dereference Automaton and transition without testing for
		// null.
		if (automaton == null)
		{
			throw new ArgumentNullException(Module.a("", 13));
		}
		if (transition == null)
		{
			throw new ArgumentNullException(Module.a("", 13));
		}
		Automaton = automaton;
		Id = id;
		this.transition = transition;
	}

	public MaskState(v automaton, int id, char literal, d2 transition)
		: this(automaton, id, transition)
	{
		literalChar = literal;
		HasLiteralChar = true;
	}

	public MaskState(v automaton, int id, d2 transition, bool fixedCharacter)
		: this(automaton, id, transition)
	{
		// False leaves the cache null so IsFixedCharacter still scans the table; true presets it
		// and skips the scan.
		if (fixedCharacter)
		{
			isFixedCharacter = true;
		}
	}

	public int Id
	{
		get
		{
			return id;
		}
		private set
		{
			id = value;
		}
	}
}
