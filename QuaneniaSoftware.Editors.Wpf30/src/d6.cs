/// <summary>
/// Builds a regular-expression syntax tree and turns it into a state machine by the followpos
/// method: leaves get numbered positions, and each state is a set of positions. `k()` wraps the
/// tree with an end leaf (`g.u`) under a `g.e` node, numbers the leaves with `AssignPositions`, and
/// maps each position to its `d2` set with `CollectCharacterSets`. It then splits those sets into
/// pieces with `Partition` and walks the states it reaches. Nullability (`g()`), first positions,
/// last positions (`c()`) and follow positions all recurse over the child lists from `e()`.
/// Positions must be assigned before any position query runs, or the leaf case throws.
/// </summary>
internal class d6 : System.ICloneable
{
	private const char MinCharacter = '\0';

	private const char MaxCharacter = '\uFFFF';

	/// <summary>
	/// Created on first access through `e()`; `f()` reads the field directly so that checking for
	/// children never allocates a list.
	/// </summary>
	private System.Collections.Generic.List<d6> children;

	/// <summary>
	/// -1 for nodes that have children, otherwise the number `counter.a()` gave the leaf in
	/// `AssignPositions`.
	/// </summary>
	private int position;

	private d2 characterSet;

	private g kind;

	private string text;

	public d6(g kind)
	{
		this.SetKind(kind);
	}

	public d6(g kind, string text)
	{
		this.SetKind(kind);
		this.SetText(text);
	}

	public d6(g kind, char character)
	{
		this.SetKind(kind);
		this.SetText(character.ToString());
	}

	/// <summary>
	/// When `s()` reports 1, the node becomes a single-character leaf from the first range's `c()`.
	/// Otherwise it becomes a `g.c` leaf whose text encodes the ranges.
	/// </summary>
	public d6(d2 characterSet, bool ignoreCase)
	{
		if (characterSet.s() == 1)
		{
			this.SetKind(ignoreCase ? global::g.b : global::g.a);
			char character = characterSet.a(0).c();
			this.SetText(character.ToString());
			return;
		}

		this.SetKind(global::g.c);
		System.Text.StringBuilder stringBuilder;
		if (ignoreCase)
		{
			// Two leading NUL characters mark the ignore-case form; the capacity allows two
			// characters per range plus that prefix.
			stringBuilder = new System.Text.StringBuilder(characterSet.get_Count() * 2 + 2);
			stringBuilder.Append('\0');
			stringBuilder.Append('\0');
		}
		else
		{
			stringBuilder = new System.Text.StringBuilder(characterSet.get_Count() * 2);
		}

		// Each range adds `c()` followed by `a()+1`. For example, `c()`='a' and `a()`='z' give
		// "a{". The second character is left out when `a()` is 65535, because adding one would not
		// fit in a char.
		foreach (a3 range in characterSet)
		{
			stringBuilder.Append(range.c());
			if (range.a() != 65535)
			{
				stringBuilder.Append((char)(range.a() + 1));
			}
		}

		this.SetCharacterSet(characterSet);
		if (ignoreCase)
		{
			// `q()` runs on the stored set after it is attached, so `CollectCharacterSets` later
			// returns the changed set for this leaf.
			this.d().q();
		}
		this.SetText(stringBuilder.ToString());
	}

	object System.ICloneable.Clone()
	{
		return this.h();
	}

	/// <summary>
	/// A null operand acts as the identity, which lets `a()` start from an empty result and build
	/// up a chain.
	/// </summary>
	private static d6 Concatenate(d6 first, d6 second)
	{
		if (first == null)
		{
			return second;
		}
		if (second == null)
		{
			return first;
		}
		d6 concatenation = new d6(global::g.e);
		concatenation.e().Add(first);
		concatenation.e().Add(second);
		return concatenation;
	}

	private int GetPosition()
	{
		return this.position;
	}

	private void SetPosition(int value)
	{
		this.position = value;
	}

	/// <summary>
	/// Computes the first positions of the subtree. A `g.e` node adds its second child's positions
	/// only when its first child is nullable. A `g.d` node joins both children, and `Star` and `h`
	/// pass through to their only child. Each returned value is newly created in the call, because
	/// every path ends at the leaf `new cb`, so callers can extend it through `d`.
	/// </summary>
	private cb GetFirstPositions()
	{
		int messageKey = 3;
		if (global::g.e == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", messageKey));
			}
			if (!this.e()[0].g())
			{
				return this.e()[0].GetFirstPositions();
			}
			cb result = this.e()[0].GetFirstPositions();
			result.d(this.e()[1].GetFirstPositions());
			return result;
		}
		if (global::g.d == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", messageKey));
			}
			cb result = this.e()[0].GetFirstPositions();
			result.d(this.e()[1].GetFirstPositions());
			return result;
		}
		if ((global::g.Star == this.l() || global::g.h == this.l()) && this.f())
		{
			return this.e()[0].GetFirstPositions();
		}
		// A leaf still at -1 was never numbered (a node with children gets -1 before its children
		// are numbered), so the query fails instead of returning a bogus position.
		if (-1 == this.GetPosition())
		{
			throw new System.InvalidOperationException(Module.a("", messageKey));
		}
		return new cb(new int[1]
		{
			this.GetPosition()
		});
	}

	/// <summary>
	/// Nullability: `Star` and `h` are always nullable, a `g.e` node is nullable only when both
	/// children are, and a `g.d` node when either child is. Every other kind, including all leaves,
	/// returns false.
	/// </summary>
	public bool g()
	{
		int messageKey = 17;
		if (global::g.e == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", messageKey));
			}
			if (!this.e()[0].g())
			{
				return false;
			}
			return this.e()[1].g();
		}
		if (global::g.d == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", messageKey));
			}
			if (this.e()[0].g())
			{
				return true;
			}
			return this.e()[1].g();
		}
		if (global::g.Star == this.l())
		{
			return true;
		}
		if (global::g.h == this.l())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Last positions, the mirror of `GetFirstPositions`: a `g.e` node starts from its second child
	/// and adds the first child's positions only if the second child is nullable.
	/// </summary>
	public cb c()
	{
		int messageKey = 15;
		if (global::g.e == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", messageKey));
			}
			if (!this.e()[1].g())
			{
				return this.e()[1].c();
			}
			cb result = this.e()[1].c();
			result.d(this.e()[0].c());
			return result;
		}
		if (global::g.d == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", messageKey));
			}
			cb result = this.e()[0].c();
			result.d(this.e()[1].c());
			return result;
		}
		if ((global::g.Star == this.l() || global::g.h == this.l()) && this.f())
		{
			return this.e()[0].c();
		}
		if (-1 == this.GetPosition())
		{
			throw new System.InvalidOperationException(Module.a("", messageKey));
		}
		return new cb(new int[1]
		{
			this.GetPosition()
		});
	}

	/// <summary>
	/// Walks the tree bottom-up and applies the two follow rules. A `g.e` node whose first child
	/// ends at the target adds its second child's first positions. A `Star` ending at the target
	/// adds its own first positions, which makes it loop. `h` nodes add nothing of their own.
	/// </summary>
	private void CollectFollowPositions(int targetPosition, ref cb followPositions)
	{
		foreach (d6 child in this.e())
		{
			child.CollectFollowPositions(targetPosition, ref followPositions);
		}

		if (global::g.e == this.l())
		{
			if (2 != this.e().Count)
			{
				throw new System.InvalidOperationException(Module.a("", 13));
			}
			if (!this.e()[0].c().Contains(targetPosition))
			{
				return;
			}
			// The result is created only when some rule matches, so null means no rule matched at
			// all.
			if (followPositions == null)
			{
				followPositions = new cb(new int[0]);
			}
			followPositions.d(this.e()[1].GetFirstPositions());
		}
		else if (global::g.Star == this.l())
		{
			cb lastPositions = this.c();
			if (!lastPositions.Contains(targetPosition))
			{
				return;
			}
			if (followPositions == null)
			{
				followPositions = new cb(new int[0]);
			}
			followPositions.d(this.GetFirstPositions());
		}
	}

	/// <summary>
	/// Records each leaf's set under its position. The `g.u` end leaf has no case and gets no
	/// entry, which is why `k()` skips it when computing transitions. `g.l` also records nothing.
	/// </summary>
	private void CollectCharacterSets(System.Collections.Generic.Dictionary<int, d2> characterSets)
	{
		switch (this.l())
		{
		case global::g.a:
			characterSets[this.GetPosition()] = new d2(this.j()[0]);
			return;
		case global::g.b:
		{
			d2 set = new d2(this.j()[0]);
			set.q();
			characterSets[this.GetPosition()] = set;
			return;
		}
		case global::g.c:
			characterSets[this.GetPosition()] = this.d();
			return;
		case global::g.d:
		case global::g.e:
		case global::g.Star:
		case global::g.h:
			// Structural kinds without children are skipped, so they leave no entry even though
			// `AssignPositions` numbered them.
			if (!this.f())
			{
				return;
			}
			foreach (d6 child in this.e())
			{
				child.CollectCharacterSets(characterSets);
			}
			return;
		case global::g.f:
			characterSets[this.GetPosition()] = d6.GetNamedCharacterSet(this.j());
			return;
		case global::g.i:
			characterSets[this.GetPosition()] = d2.a();
			return;
		case global::g.j:
			characterSets[this.GetPosition()] = d2.c();
			return;
		case global::g.k:
			characterSets[this.GetPosition()] = d2.l();
			return;
		case global::g.l:
			return;
		case global::g.m:
			characterSets[this.GetPosition()] = d2.k();
			return;
		case global::g.n:
			characterSets[this.GetPosition()] = d2.h();
			return;
		case global::g.o:
			characterSets[this.GetPosition()] = d2.j();
			return;
		case global::g.p:
			characterSets[this.GetPosition()] = d2.g();
			return;
		case global::g.q:
			characterSets[this.GetPosition()] = d2.i();
			return;
		case global::g.r:
			characterSets[this.GetPosition()] = d2.e();
			return;
		case global::g.s:
			characterSets[this.GetPosition()] = d2.b();
			return;
		case global::g.t:
			characterSets[this.GetPosition()] = d2.d();
			return;
		}
	}

	/// <summary>
	/// Maps a name to one of twelve built-in sets through a lookup table created on first use and
	/// kept in `i.b`. A null name, or a name not in the table, ends in an
	/// `InvalidRegexPatternException` that embeds the name.
	/// </summary>
	private static d2 GetNamedCharacterSet(string name)
	{
		int messageKey = 6;
		if (name != null)
		{
			if (global::i.b == null)
			{
				System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(12);
				names.Add(Module.a("", messageKey), 0);
				names.Add(Module.a("", messageKey), 1);
				names.Add(Module.a("", messageKey), 2);
				names.Add(Module.a("", messageKey), 3);
				names.Add(Module.a("", messageKey), 4);
				names.Add(Module.a("", messageKey), 5);
				names.Add(Module.a("", messageKey), 6);
				names.Add(Module.a("", messageKey), 7);
				names.Add(Module.a("", messageKey), 8);
				names.Add(Module.a("", messageKey), 9);
				names.Add(Module.a("", messageKey), 10);
				names.Add(Module.a("", messageKey), 11);
				global::i.b = names;
			}

			int index;
			if (global::i.b.TryGetValue(name, out index))
			{
				switch (index)
				{
				case 0:
					return d2.c();
				case 1:
					return d2.a();
				case 2:
					return d2.k();
				case 3:
					return d2.j();
				case 4:
					return d2.b();
				case 5:
					return d2.h();
				case 6:
					return d2.g();
				case 7:
					return d2.d();
				case 8:
					return d2.i();
				case 9:
					return d2.e();
				case 10:
					return d2.l();
				case 11:
					return d2.f();
				}
			}
		}
		throw new QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions.InvalidRegexPatternException(string.Concat(Module.a("", messageKey), name, Module.a("", messageKey)));
	}

	/// <summary>
	/// Splits the sets into pieces so that a later `b` test against a piece decides the whole piece
	/// at once. Each dequeued set is checked against the pieces gathered so far. A set equal to an
	/// existing piece is dropped. Any overlap returned by `a` is removed from both sets through `d`
	/// and added as its own piece, and whatever remains of the current set is appended.
	/// </summary>
	private static System.Collections.Generic.List<d2> Partition(System.Collections.Generic.IEnumerable<d2> characterSets)
	{
		System.Collections.Generic.Queue<d2> queue = new System.Collections.Generic.Queue<d2>();
		foreach (d2 set in characterSets)
		{
			if (set != null)
			{
				queue.Enqueue(set.r());
			}
		}

		System.Collections.Generic.List<d2> list = new System.Collections.Generic.List<d2>();
		while (queue.Count != 0)
		{
			d2 current = queue.Dequeue();
			// The count is taken before the loop, so overlaps appended during this pass are not
			// compared again against the same set.
			int count = list.Count;
			for (int index = 0; index < count; index++)
			{
				if (current.Equals(list[index]))
				{
					current = null;
					break;
				}
				d2 overlap = current.a(list[index]);
				if (overlap != null)
				{
					list[index].d(overlap);
					current.d(overlap);
					list.Add(overlap);
					if (current.s() == 0)
					{
						break;
					}
				}
			}
			if (current != null && current.s() != 0)
			{
				list.Add(current);
			}
		}

		// Removing from the end keeps the remaining indices valid while pieces emptied by later
		// overlaps are deleted.
		for (int index = list.Count - 1; index >= 0; index--)
		{
			if (list[index].s() == 0)
			{
				list.RemoveAt(index);
			}
		}
		return list;
	}

	/// <summary>
	/// Numbers the childless nodes depth-first, left to right, and sets every node with children to
	/// -1.
	/// </summary>
	private void AssignPositions(b0 counter)
	{
		if (this.f())
		{
			this.SetPosition(-1);
			foreach (d6 child in this.e())
			{
				child.AssignPositions(counter);
			}
			return;
		}
		this.SetPosition(counter.a());
	}

	/// <summary>
	/// True only when some rule matched and produced at least one position.
	/// </summary>
	private bool TryGetFollowPositions(int targetPosition, out cb followPositions)
	{
		followPositions = null;
		this.CollectFollowPositions(targetPosition, ref followPositions);
		if (followPositions != null)
		{
			return 0 != followPositions.Count;
		}
		return false;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public d2 d()
	{
		return this.characterSet;
	}

	private void SetCharacterSet(d2 value)
	{
		this.characterSet = value;
	}

	/// <summary>
	/// Calling this on a leaf gives it an empty list, which `f()` still treats as having no
	/// children.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public System.Collections.Generic.List<d6> e()
	{
		if (this.children == null)
		{
			this.children = new System.Collections.Generic.List<d6>();
		}
		return this.children;
	}

	/// <summary>
	/// Deep copy that keeps the kind, the text and the set reference. The position is not copied,
	/// so a copy stays at 0 until `AssignPositions` runs on it.
	/// </summary>
	public d6 h()
	{
		d6 copy = new d6(this.l());
		copy.SetCharacterSet(this.d());
		copy.SetText(this.j());
		if (this.f())
		{
			foreach (d6 child in this.e())
			{
				copy.e().Add(child.h());
			}
		}
		return copy;
	}

	/// <summary>
	/// `this` becomes a child of the new root without being copied, so the numbering done here
	/// overwrites positions in the caller's tree.
	/// </summary>
	public v k()
	{
		d6 root = new d6(global::g.e);
		root.e().Add(this);
		d6 endNode = new d6(global::g.u);
		root.e().Add(endNode);
		root.AssignPositions(new b0());
		System.Collections.Generic.Dictionary<int, d2> characterSets = new System.Collections.Generic.Dictionary<int, d2>();
		root.CollectCharacterSets(characterSets);
		System.Collections.Generic.List<d2> partitions = d6.Partition(characterSets.Values);
		System.Collections.Generic.Dictionary<cb, bool> states = new System.Collections.Generic.Dictionary<cb, bool>();
		int stateCount = 0;
		System.Collections.Generic.Dictionary<cb, int> stateIndices = new System.Collections.Generic.Dictionary<cb, int>();
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<d2, int>> transitions = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<d2, int>>();
		cb acceptingStates = new cb(new int[0]);
		cb state = root.GetFirstPositions();
		states[state] = false;
		// The start state gets index 0, which is the start value passed to `v`.
		stateIndices[state] = stateCount++;

		// Each state is marked as processed (true) when visited. A state is accepting when it
		// contains the end leaf's position. For each piece, the target state joins the follow
		// positions of every position whose set passes `b(piece)`; empty targets add no
		// transition.
		while (state != null)
		{
			states[state] = true;
			int stateIndex = stateIndices[state];
			if (state.Contains(endNode.GetPosition()))
			{
				acceptingStates.Add(stateIndex);
			}

			foreach (d2 partition in partitions)
			{
				cb targetState = new cb(new int[0]);
				foreach (int statePosition in state)
				{
					d2 positionSet;
					if (!characterSets.TryGetValue(statePosition, out positionSet) || positionSet == null || !positionSet.b(partition))
					{
						continue;
					}
					cb followPositions;
					if (root.TryGetFollowPositions(statePosition, out followPositions))
					{
						targetState.d(followPositions);
					}
				}

				if (targetState.Count == 0)
				{
					continue;
				}
				if (!states.ContainsKey(targetState))
				{
					states[targetState] = false;
					stateIndices[targetState] = stateCount++;
				}
				int targetIndex = stateIndices[targetState];
				System.Collections.Generic.Dictionary<d2, int> row;
				if (!transitions.TryGetValue(stateIndex, out row))
				{
					transitions[stateIndex] = row = new System.Collections.Generic.Dictionary<d2, int>();
				}
				row.Add(partition, targetIndex);
			}

			// The next unprocessed state is found by scanning `states` again; the loop ends when
			// every state is marked true.
			state = null;
			foreach (System.Collections.Generic.KeyValuePair<cb, bool> entry in states)
			{
				if (!entry.Value)
				{
					state = entry.Key;
					break;
				}
			}
		}
		return new v(0, acceptingStates, transitions);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool f()
	{
		if (this.children != null)
		{
			return 0 != this.children.Count;
		}
		return false;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public g l()
	{
		return this.kind;
	}

	private void SetKind(g value)
	{
		this.kind = value;
	}

	/// <summary>
	/// Expands a `{minimum,maximum}` repetition. Clones of this node are chained `minimum` times.
	/// `int.MaxValue` then appends a `Star` over this node itself. Otherwise, nested optionals are
	/// added: for example, a(2,4) yields x x h(x h(x)). With (1,1) the same node comes back, and
	/// (0,0) returns null.
	/// </summary>
	public d6 a(int minimum, int maximum)
	{
		if (minimum == 1 && maximum == 1)
		{
			return this;
		}

		d6 result = null;
		int count = minimum;
		while (0 < count--)
		{
			result = d6.Concatenate(result, this.h());
		}

		if (int.MaxValue == maximum)
		{
			d6 star = new d6(global::g.Star);
			star.e().Add(this);
			result = d6.Concatenate(result, star);
			return result;
		}

		d6 optional = null;
		count = maximum - minimum;
		while (0 < count--)
		{
			if (optional == null)
			{
				optional = new d6(global::g.h);
				optional.e().Add(this.h());
			}
			else
			{
				d6 sequence = new d6(global::g.e);
				sequence.e().Add(this.h());
				sequence.e().Add(optional);
				optional = new d6(global::g.h);
				optional.e().Add(sequence);
			}
		}
		result = d6.Concatenate(result, optional);
		return result;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string j()
	{
		return this.text;
	}

	private void SetText(string value)
	{
		this.text = value;
	}
}
