/*
 * Builds objects from a mask string and caches them per mask under a lock, held only by weak
 * reference; hitting a collected entry sweeps every dead entry before rebuilding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Documents;
using System.Windows.Markup;

internal static class MaskAutomatonCache
{
	private static Dictionary<string, WeakReference> cache = new Dictionary<string, WeakReference>();

	public static v GetAutomaton(string mask)
	{
		lock (cache)
		{
			v automaton = null;
			if (cache.TryGetValue(mask, out var value))
			{
				if (value.IsAlive)
				{
					automaton = value.Target as v;
				}
				else
				{
					// Dead keys are gathered first because removing from the dictionary while
					// enumerating it would throw.
					List<string> list = null;
					foreach (KeyValuePair<string, WeakReference> item in cache)
					{
						if (item.Value.IsAlive)
						{
							continue;
						}
						if (list == null)
						{
							list = new List<string>(cache.Count);
						}
						list.Add(item.Key);
					}
					if (list != null)
					{
						foreach (string deadMask in list)
						{
							cache.Remove(deadMask);
						}
					}
				}
			}
			// Also covers a Target that is null or not a v despite IsAlive; the new reference
			// overwrites the stale entry.
			if (automaton == null)
			{
				d6 parseResult = new au().b(mask, false);
				automaton = parseResult.k();
				cache[mask] = new WeakReference(automaton);
			}
			return automaton;
		}
	}
}
