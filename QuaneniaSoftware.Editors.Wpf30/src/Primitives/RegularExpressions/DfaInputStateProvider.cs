/*
 * Pairs a parsed DFA pattern with the states that one input string matched, and builds new
 * instances as the input is edited rather than changing this one. The public constructor parses
 * the pattern and starts from empty input. Append and Merge reuse the same DfaRegex for a new
 * text; Merge first splices typed characters into the kept prefix and then re-checks the
 * characters that follow. Matched states and match type are computed once in Initialize, while
 * Text and FirstEmptyEditPosition are filled in lazily from the states.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Text;

/// <summary>
/// Represents the input for a <see cref="DfaRegex"/> instance.
/// </summary>
internal class DfaInputStateProvider {
	/// <summary>
	/// Null until FirstEmptyEditPosition is first read; after that it caches the count of leading
	/// states that hold a character.
	/// </summary>
	int? firstEmptyEditPosition;
	private string text;
	private IList<DfaState> inputStates;
	private DfaMatchType matchType;
	private DfaRegex dfa;

	/// <summary>
	/// Initializes a new instance of the <see cref="DfaInputStateProvider"/> class.
	/// </summary>
	/// <param name="text">The pattern.</param>
	public DfaInputStateProvider(string text) {
		this.Initialize(DfaRegexParser.Parse(text), String.Empty, false);
	}

	private DfaInputStateProvider(DfaRegex dfa, string text, bool isRequired) { this.Initialize(dfa, text, isRequired); }
	
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "text")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "dfa")]
	private void Initialize(DfaRegex dfa, string text, bool isRequired) {
		this.dfa = dfa;
		
		IList<DfaState> inputStates = dfa.GetMatchedStates(text, isRequired);
		// The matched list is wrapped read-only so callers of InputStates cannot change it; a null
		// result from the DFA stays null.
		if (inputStates != null) this.inputStates = new ReadOnlyCollection<DfaState>(inputStates);
		else this.inputStates = null;
		this.matchType = dfa.GetMatchType(text, isRequired);
		// Only a null or empty input is stored here; any other input leaves the field null, so
		// Text rebuilds it from the characters of the matched states.
		if (String.IsNullOrEmpty(text)) this.text = String.Empty;
	}

	/// <summary>
	/// Gets the first empty edit position.
	/// </summary>
	/// <value>The first empty edit position.</value>
	public int FirstEmptyEditPosition {
		get {
			if (this.firstEmptyEditPosition == null) { // We calculate lazily because sometimes it won't be needed
				this.firstEmptyEditPosition = 0;
				IList<DfaState> inputStates = this.InputStates;
				if (inputStates != null) {
					int index = 0;
					while ((index < inputStates.Count) && (inputStates[index].HasCharValue)) index++;
					this.firstEmptyEditPosition = index;
				}
			}

			return this.firstEmptyEditPosition.Value;
		}
	}

	/// <summary>
	/// Gets the <see cref="DfaState"/> collection.
	/// </summary>
	/// <value>The <see cref="DfaState"/> collection.</value>
	public IList<DfaState> InputStates {
		get { return this.inputStates; }
		private set { this.inputStates = value; }
	}
	
	/// <summary>
	/// Gets the <see cref="DfaMatchType"/>.
	/// </summary>
	/// <value>The <see cref="DfaMatchType"/>.</value>
	public DfaMatchType MatchType {
		get { return this.matchType; }
		private set { this.matchType = value; }
	}
	
	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <value>The text.</value>
	public string Text {
		get {
			if (this.text == null) {
				if (this.InputStates != null) {
					StringBuilder textBuilder = new StringBuilder();
					// States without a character are skipped, so the text holds only the
					// characters present.
					foreach (DfaState inputState in this.InputStates) {
						if (inputState.HasCharValue) textBuilder.Append(inputState.CharValue);
					}
					this.text = textBuilder.ToString();
				}
				else this.text = string.Empty;
			}

			return this.text;
		}
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "text")]
	public DfaInputStateProvider Append(string text, bool isRequired) { return new DfaInputStateProvider(this.dfa, text, isRequired); }
	
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
	public DfaInputStateProvider Merge(int start, int length, string text, bool isRequired, out int editPosition) {
		
		// Normalize the range
		if (start < 0) {
			length += start;
			start = 0;
		}
		if (length < 0) length = 0;

		string newText = string.Empty;
		int inputState = 0;
		
		// Keep the preceding input states that have values
		if (this.InputStates != null) {
			// Copies the prefix before start but stops at the first state without a character, so
			// a gap before start pulls the insertion point back to that gap.
			while ((inputState < this.InputStates.Count) && (inputState < start)) {
				DfaState previousInputState = this.InputStates[inputState];
				if (!previousInputState.HasCharValue) break;
				inputState++;
				newText += previousInputState.CharValue;
			}
		}
		// editPosition starts after the kept prefix and advances for each literal and typed
		// character added.
		editPosition = inputState;

		// Insert the new text, adding any literals that come before each character
		bool isFirstChar = true;
		if (!String.IsNullOrEmpty(text)) {
			int textIndex = 0;
			while (textIndex < text.Length) {
				List<DfaState> allowedStates = this.dfa.GetMatchedStates(newText, isRequired);
				if (allowedStates == null) return null;

				bool isValid = false;
				// No matched states means nothing constrains the next character, so it is accepted
				// as is.
				if (allowedStates.Count == 0) {
					isValid = true;
				}
				else if (newText.Length >= allowedStates.Count) {
					DfaState lastState = allowedStates[allowedStates.Count - 1];
					isValid = lastState.IsNextCharMatch(text[textIndex], isRequired);
				}
				else {
					// Non-editable states whose character differs from the typed one are appended
					// ahead of it as literals; the scan stops at the first editable state or equal
					// literal, which then decides validity.
					for (int stateIndex = newText.Length; stateIndex < allowedStates.Count; stateIndex++) {
						DfaState allowedState = allowedStates[stateIndex];
						if ((allowedState.IsEditable) || (CharHelper.AreEqual(allowedState.CharValue, text[textIndex], isRequired))) {
							isValid = allowedState.IsCharMatch(text[textIndex], isRequired);
							break;
						}

						newText += allowedState.CharValue;
						editPosition++;
						// Literals added before the first typed character also advance inputState,
						// so the later merge starts past them.
						if (isFirstChar) inputState++;
					}
				}
				isFirstChar = false;

				if (!isValid) {
					// A rejected first character rejects the whole merge; a later rejected
					// character only drops the rest of the typed text.
					if (textIndex == 0) return null;
					break;
				}

				newText += text[textIndex++];
				editPosition++;
			}
		}

		if (this.InputStates == null) return this.Append(newText, isRequired);

		// Determine whether any entered values follow the range
		int nextInputState = Math.Max(start + length, inputState);
		bool hasEnteredValues = false;
		for (int index = nextInputState; index < this.InputStates.Count; index++) {
			// End states are ignored, so trailing characters are re-merged only when a real
			// entered character follows the range.
			if ((!this.InputStates[index].IsEndState) && (this.InputStates[index].HasCharValue)) {
				hasEnteredValues = true;
				break;
			}
		}

		// Merge the remaining input states
		if (hasEnteredValues) {
			DfaState previousState = null;
			while (nextInputState < this.InputStates.Count) {
				DfaState mergeInputState = this.InputStates[nextInputState++];
				if (!mergeInputState.HasCharValue) break;

				// In a run of adjacent non-editable states only the first is re-checked; the
				// literal-filling loop below can add the others again.
				if ((!mergeInputState.IsEditable) && (previousState != null) && (!previousState.IsEditable)) {
					previousState = mergeInputState;
					continue;
				}

				char charValue = mergeInputState.CharValue;
				previousState = mergeInputState;
				List<DfaState> allowedStates = this.dfa.GetMatchedStates(newText, isRequired);
				if (allowedStates == null) return null;

				bool isValid = false;
				if (allowedStates.Count == 0) {
					// With no matched states the character is checked against what the pattern
					// accepts first.
					isValid = this.dfa.IsFirstCharMatch(charValue, isRequired);
				}
				else if (newText.Length >= allowedStates.Count) {
					DfaState lastState = allowedStates[allowedStates.Count - 1];
					isValid = lastState.IsNextCharMatch(charValue, isRequired);
				}
				else {
					for (int stateIndex = newText.Length; stateIndex < allowedStates.Count; stateIndex++) {
						DfaState allowedState = allowedStates[stateIndex];
						if ((allowedState.IsEditable) || (CharHelper.AreEqual(allowedState.CharValue, charValue, isRequired))) {
							isValid = allowedState.IsCharMatch(charValue, isRequired);
							break;
						}

						newText += allowedState.CharValue;
					}
				}

				// An invalid trailing character is dropped and merging continues with the next
				// state.
				if (isValid) newText += charValue;
			}
		}
		
		// The merged text is matched afresh into a new provider, leaving this one unchanged.
		return this.Append(newText, isRequired);
	}
}
