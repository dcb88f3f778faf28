using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Products.SyntaxEditor {

	/// <summary>Specifies the names of string resources.</summary>
	public enum SRName {

		/// <summary>
		///		<para>The constructor for the adornment manager could not be located.</para>
		/// </summary>
		ExAdornmentManagerConstructorNotFound,

		/// <summary>
		///		<para>An error occurred while creating an instance of the adornment manager.</para>
		/// </summary>
		ExAdornmentManagerConstructorUnableToLoad,

		/// <summary>
		///		<para>The action cannot be recorded to a macro.</para>
		/// </summary>
		ExEditActionCannotRecord,

		/// <summary>
		///		<para>Types that derive from <see cref="QuaneniaSoftware.Products.SyntaxEditor.SRExtension"/> must implement their own static instance of the <see cref="QuaneniaSoftware.Products.SyntaxEditor.SR"/> class.</para>
		/// </summary>
		ExExtensionMustBeSRExtension,

		/// <summary>
		///		<para>The caret width must be one of the following: 0, 1-2, or 10-12.</para>
		/// </summary>
		ExInvalidCaretWidth,

		/// <summary>
		///		<para>An error occurred reading the language definition.</para>
		/// </summary>
		ExInvalidLanguageDefinitionStream,

		/// <summary>
		///		<para>An attempt was made to change the selection mode, with a selection already in progress.</para>
		/// </summary>
		ExInvalidSelectionMode,

		/// <summary>
		///		<para>The specified string resource name is invalid.</para>
		/// </summary>
		ExInvalidStringResourceName,

		/// <summary>
		///		<para>There can only be one pseudo-filter in the filter set for filtering all tabs.</para>
		/// </summary>
		ExNoAllTabFilter,

		/// <summary>
		///		<para>The outlining member cannot be added before the outlining definitions have been set.</para>
		/// </summary>
		ExNoOutliningNodeDefinition,

		/// <summary>
		///		<para>No outline definition was returned from this instance of the outlining source.</para>
		/// </summary>
		ExNoOutliningSourceDefinitionReturned,

		/// <summary>
		///		<para>No string resource was returned.</para>
		/// </summary>
		ExNoStringResource,

		/// <summary>
		///		<para>There can only be one file filter that supports all files.</para>
		/// </summary>
		ExOneAllTabFilter,

		/// <summary>
		///		<para>The outlining source constructor could not be located.</para>
		/// </summary>
		ExOutliningSourceConstructorNotFound,

		/// <summary>
		///		<para>An error occurred while creating an instance of the outlining source.</para>
		/// </summary>
		ExOutliningSourceConstructorUnableToLoad,

		/// <summary>
		///		<para>The session is already open.</para>
		/// </summary>
		ExSessionAlreadyOpen,

		/// <summary>
		///		<para>The tab size must not be smaller than 1.</para>
		/// </summary>
		ExTabSizeMinimum,

		/// <summary>
		///		<para>The tagger constructor could not be located.</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Tagger")]
		ExTaggerConstructorNotFound,

		/// <summary>
		///		<para>An error occurred while creating an instance of the tagger.</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Tagger")]
		ExTaggerConstructorUnableToLoad,

		/// <summary>
		///		<para>The specified type could not be found.</para>
		/// </summary>
		ExTypeNotFound,

		/// <summary>
		///		<para>The text bounds for the offset could not be retrieved.</para>
		/// </summary>
		ExUnableToRetrieveTextBoundsForOffset,

		/// <summary>
		///		<para>The value specified must be greater than zero.</para>
		/// </summary>
		ExValueGreaterThanZero,

		/// <summary>
		///		<para>Indicator margin</para>
		/// </summary>
		UIClassificationTypeIndicatorMargin,

		/// <summary>
		///		<para>Line numbers</para>
		/// </summary>
		UIClassificationTypeLineNumbers,

		/// <summary>
		///		<para>Plain text</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "PlainText")]
		UIClassificationTypePlainText,

		/// <summary>
		///		<para>Whitespace</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
		UIClassificationTypeVisibleWhitespace,

		/// <summary>
		///		<para>Delete character backward</para>
		/// </summary>
		UICommandBackspaceText,

		/// <summary>
		///		<para>Delete word backward</para>
		/// </summary>
		UICommandBackspaceToPreviousWordText,

		/// <summary>
		///		<para>Cancel macro recording</para>
		/// </summary>
		UICommandCancelMacroRecordingText,

		/// <summary>
		///		<para>Capitalize</para>
		/// </summary>
		UICommandCapitalizeText,

		/// <summary>
		///		<para>Contract code block area</para>
		/// </summary>
		UICommandCodeBlockSelectionContractText,

		/// <summary>
		///		<para>Expand code block area</para>
		/// </summary>
		UICommandCodeBlockSelectionExpandText,

		/// <summary>
		///		<para>Clear multiple selection</para>
		/// </summary>
		UICommandCollapseSelectionText,

		/// <summary>
		///		<para>Collapse to definitions</para>
		/// </summary>
		UICommandCollapseToDefinitionsText,

		/// <summary>
		///		<para>Comment lines</para>
		/// </summary>
		UICommandCommentLinesText,

		/// <summary>
		///		<para>Convert spaces to tabs</para>
		/// </summary>
		UICommandConvertSpacesToTabsText,

		/// <summary>
		///		<para>Convert tabs to spaces</para>
		/// </summary>
		UICommandConvertTabsToSpacesText,

		/// <summary>
		///		<para>Append to clipboard</para>
		/// </summary>
		UICommandCopyAndAppendToClipboardText,

		/// <summary>
		///		<para>Copy</para>
		/// </summary>
		UICommandCopyToClipboardText,

		/// <summary>
		///		<para>Append cut to clipboard</para>
		/// </summary>
		UICommandCutAndAppendToClipboardText,

		/// <summary>
		///		<para>Cut line</para>
		/// </summary>
		UICommandCutLineToClipboardText,

		/// <summary>
		///		<para>Cut</para>
		/// </summary>
		UICommandCutToClipboardText,

		/// <summary>
		///		<para>Remove all blank lines</para>
		/// </summary>
		UICommandDeleteBlankLinesText,

		/// <summary>
		///		<para>Remove horizontal whitespace</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
		UICommandDeleteHorizontalWhitespaceText,

		/// <summary>
		///		<para>Delete line</para>
		/// </summary>
		UICommandDeleteLineText,

		/// <summary>
		///		<para>Delete to line end</para>
		/// </summary>
		UICommandDeleteToLineEndText,

		/// <summary>
		///		<para>Delete to line start</para>
		/// </summary>
		UICommandDeleteToLineStartText,

		/// <summary>
		///		<para>Delete to next word</para>
		/// </summary>
		UICommandDeleteToNextWordText,

		/// <summary>
		///		<para>Duplicate line</para>
		/// </summary>
		UICommandDuplicateLineText,

		/// <summary>
		///		<para>Hide lines</para>
		/// </summary>
		UICommandHideSelectionText,

		/// <summary>
		///		<para>Incremental search</para>
		/// </summary>
		UICommandIncrementalSearchText,

		/// <summary>
		///		<para>Indent</para>
		/// </summary>
		UICommandIndentText,

		/// <summary>
		///		<para>Insert line break</para>
		/// </summary>
		UICommandInsertLineBreakText,

		/// <summary>
		///		<para>Insert tab stop or indent</para>
		/// </summary>
		UICommandInsertTabStopOrIndentText,

		/// <summary>
		///		<para>Lowercase</para>
		/// </summary>
		UICommandMakeLowercaseText,

		/// <summary>
		///		<para>Uppercase</para>
		/// </summary>
		UICommandMakeUppercaseText,

		/// <summary>
		///		<para>Move down</para>
		/// </summary>
		UICommandMoveDownText,

		/// <summary>
		///		<para>Move left</para>
		/// </summary>
		UICommandMoveLeftText,

		/// <summary>
		///		<para>Move page down</para>
		/// </summary>
		UICommandMovePageDownText,

		/// <summary>
		///		<para>Move page up</para>
		/// </summary>
		UICommandMovePageUpText,

		/// <summary>
		///		<para>Move right</para>
		/// </summary>
		UICommandMoveRightText,

		/// <summary>
		///		<para>Move to document end</para>
		/// </summary>
		UICommandMoveToDocumentEndText,

		/// <summary>
		///		<para>Move to document start</para>
		/// </summary>
		UICommandMoveToDocumentStartText,

		/// <summary>
		///		<para>Move to line end</para>
		/// </summary>
		UICommandMoveToLineEndText,

		/// <summary>
		///		<para>Move to line start</para>
		/// </summary>
		UICommandMoveToLineStartText,

		/// <summary>
		///		<para>Move to line start after indentation</para>
		/// </summary>
		UICommandMoveToLineStartAfterIndentationText,

		/// <summary>
		///		<para>Move to matching bracket</para>
		/// </summary>
		UICommandMoveToMatchingBracketText,

		/// <summary>
		///		<para>Move to next line start after indentation</para>
		/// </summary>
		UICommandMoveToNextLineStartAfterIndentationText,

		/// <summary>
		///		<para>Move to next word</para>
		/// </summary>
		UICommandMoveToNextWordText,

		/// <summary>
		///		<para>Move to previous line start after indentation</para>
		/// </summary>
		UICommandMoveToPreviousLineStartAfterIndentationText,

		/// <summary>
		///		<para>Move to previous word</para>
		/// </summary>
		UICommandMoveToPreviousWordText,

		/// <summary>
		///		<para>Move to bottom of visible display</para>
		/// </summary>
		UICommandMoveToVisibleBottomText,

		/// <summary>
		///		<para>Move to top of visible display</para>
		/// </summary>
		UICommandMoveToVisibleTopText,

		/// <summary>
		///		<para>Move up</para>
		/// </summary>
		UICommandMoveUpText,

		/// <summary>
		///		<para>Open line above</para>
		/// </summary>
		UICommandOpenLineAboveText,

		/// <summary>
		///		<para>Open line below</para>
		/// </summary>
		UICommandOpenLineBelowText,

		/// <summary>
		///		<para>Outdent</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Outdent")]
		UICommandOutdentText,

		/// <summary>
		///		<para>Paste</para>
		/// </summary>
		UICommandPasteFromClipboardText,

		/// <summary>
		///		<para>Pause/resume macro recording</para>
		/// </summary>
		UICommandPauseResumeMacroRecordingText,

		/// <summary>
		///		<para>Remove tab stop or outdent</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Outdent")]
		UICommandRemoveTabStopOrOutdentText,

		/// <summary>
		///		<para>Invoke AutoComplete list</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
		UICommandRequestIntelliPromptAutoCompleteText,

		/// <summary>
		///		<para>Invoke completion list</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
		UICommandRequestIntelliPromptCompletionSessionText,

		/// <summary>
		///		<para>Invoke parameter information</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
		UICommandRequestIntelliPromptParameterInfoSessionText,

		/// <summary>
		///		<para>Invoke quick info</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
		UICommandRequestIntelliPromptQuickInfoSessionText,

		/// <summary>
		///		<para>Reverse incremental search</para>
		/// </summary>
		UICommandReverseIncrementalSearchText,

		/// <summary>
		///		<para>Run macro</para>
		/// </summary>
		UICommandRunMacroText,

		/// <summary>
		///		<para>Scroll down</para>
		/// </summary>
		UICommandScrollDownText,

		/// <summary>
		///		<para>Scroll left</para>
		/// </summary>
		UICommandScrollLeftText,

		/// <summary>
		///		<para>Scroll cursor line to bottom of visible display</para>
		/// </summary>
		UICommandScrollLineToVisibleBottomText,

		/// <summary>
		///		<para>Scroll cursor line to middle of visible display</para>
		/// </summary>
		UICommandScrollLineToVisibleMiddleText,

		/// <summary>
		///		<para>Scroll cursor line to top of visible display</para>
		/// </summary>
		UICommandScrollLineToVisibleTopText,

		/// <summary>
		///		<para>Scroll page down</para>
		/// </summary>
		UICommandScrollPageDownText,

		/// <summary>
		///		<para>Scroll page up</para>
		/// </summary>
		UICommandScrollPageUpText,

		/// <summary>
		///		<para>Scroll right</para>
		/// </summary>
		UICommandScrollRightText,

		/// <summary>
		///		<para>Scroll to end</para>
		/// </summary>
		UICommandScrollToDocumentEndText,

		/// <summary>
		///		<para>Scroll to start</para>
		/// </summary>
		UICommandScrollToDocumentStartText,

		/// <summary>
		///		<para>Scroll up</para>
		/// </summary>
		UICommandScrollUpText,

		/// <summary>
		///		<para>Select all</para>
		/// </summary>
		UICommandSelectAllText,

		/// <summary>
		///		<para>Select block down</para>
		/// </summary>
		UICommandSelectBlockDownText,

		/// <summary>
		///		<para>Select block left</para>
		/// </summary>
		UICommandSelectBlockLeftText,

		/// <summary>
		///		<para>Select block right</para>
		/// </summary>
		UICommandSelectBlockRightText,

		/// <summary>
		///		<para>Select block to next word</para>
		/// </summary>
		UICommandSelectBlockToNextWordText,

		/// <summary>
		///		<para>Select block to previous word</para>
		/// </summary>
		UICommandSelectBlockToPreviousWordText,

		/// <summary>
		///		<para>Select block up</para>
		/// </summary>
		UICommandSelectBlockUpText,

		/// <summary>
		///		<para>Select down</para>
		/// </summary>
		UICommandSelectDownText,

		/// <summary>
		///		<para>Select left</para>
		/// </summary>
		UICommandSelectLeftText,

		/// <summary>
		///		<para>Select page down</para>
		/// </summary>
		UICommandSelectPageDownText,

		/// <summary>
		///		<para>Select page up</para>
		/// </summary>
		UICommandSelectPageUpText,

		/// <summary>
		///		<para>Select right</para>
		/// </summary>
		UICommandSelectRightText,

		/// <summary>
		///		<para>Select to document end</para>
		/// </summary>
		UICommandSelectToDocumentEndText,

		/// <summary>
		///		<para>Select to document start</para>
		/// </summary>
		UICommandSelectToDocumentStartText,

		/// <summary>
		///		<para>Select to line end</para>
		/// </summary>
		UICommandSelectToLineEndText,

		/// <summary>
		///		<para>Select to line start</para>
		/// </summary>
		UICommandSelectToLineStartText,

		/// <summary>
		///		<para>Select to line start after indentation</para>
		/// </summary>
		UICommandSelectToLineStartAfterIndentationText,

		/// <summary>
		///		<para>Select to matching bracket</para>
		/// </summary>
		UICommandSelectToMatchingBracketText,

		/// <summary>
		///		<para>Select to next word</para>
		/// </summary>
		UICommandSelectToNextWordText,

		/// <summary>
		///		<para>Select to previous word</para>
		/// </summary>
		UICommandSelectToPreviousWordText,

		/// <summary>
		///		<para>Select to bottom of visible display</para>
		/// </summary>
		UICommandSelectToVisibleBottomText,

		/// <summary>
		///		<para>Select to top of visible display</para>
		/// </summary>
		UICommandSelectToVisibleTopText,

		/// <summary>
		///		<para>Select up</para>
		/// </summary>
		UICommandSelectUpText,

		/// <summary>
		///		<para>Select word</para>
		/// </summary>
		UICommandSelectWordText,

		/// <summary>
		///		<para>Start automatic outlining</para>
		/// </summary>
		UICommandStartAutomaticOutliningText,

		/// <summary>
		///		<para>Stop current hidden text</para>
		/// </summary>
		UICommandStopHidingCurrentText,

		/// <summary>
		///		<para>Stop outlining</para>
		/// </summary>
		UICommandStopOutliningText,

		/// <summary>
		///		<para>Tabify selected lines</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Tabify")]
		UICommandTabifySelectedLinesText,

		/// <summary>
		///		<para>Toggle all outlining</para>
		/// </summary>
		UICommandToggleAllOutliningExpansionText,

		/// <summary>
		///		<para>Change case</para>
		/// </summary>
		UICommandToggleCharacterCasingText,

		/// <summary>
		///		<para>Toggle macro recording</para>
		/// </summary>
		UICommandToggleMacroRecordingText,

		/// <summary>
		///		<para>Toggle outlining</para>
		/// </summary>
		UICommandToggleOutliningExpansionText,

		/// <summary>
		///		<para>Toggle overtype mode</para>
		/// </summary>
		UICommandToggleOverwriteModeText,

		/// <summary>
		///		<para>Swap characters</para>
		/// </summary>
		UICommandTransposeCharactersText,

		/// <summary>
		///		<para>Swap lines</para>
		/// </summary>
		UICommandTransposeLinesText,

		/// <summary>
		///		<para>Swap words</para>
		/// </summary>
		UICommandTransposeWordsText,

		/// <summary>
		///		<para>Trim trailing whitespace</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
		UICommandTrimTrailingWhitespaceText,

		/// <summary>
		///		<para>Uncomment lines</para>
		/// </summary>
		UICommandUncommentLinesText,

		/// <summary>
		///		<para>Untabify selected lines</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Untabify")]
		UICommandUntabifySelectedLinesText,

		/// <summary>
		///		<para>All Documents</para>
		/// </summary>
		UIEditorSearchScopeDocumentText,

		/// <summary>
		///		<para>Selection Only</para>
		/// </summary>
		UIEditorSearchScopeSelectionText,

		/// <summary>
		///		<para>&amp;Find Mode</para>
		/// </summary>
		UIEditorSearchViewFindModeText,

		/// <summary>
		///		<para>Find &amp;Next</para>
		/// </summary>
		UIEditorSearchViewFindNextButtonText,

		/// <summary>
		///		<para>Find Options</para>
		/// </summary>
		UIEditorSearchViewFindOptionsExpanderHeaderText,

		/// <summary>
		///		<para>Find Wh&amp;at:</para>
		/// </summary>
		UIEditorSearchViewFindWhatLabelText,

		/// <summary>
		///		<para>Match &amp;case</para>
		/// </summary>
		UIEditorSearchViewMatchCaseCheckBoxText,

		/// <summary>
		///		<para>Match whole wo&amp;rd</para>
		/// </summary>
		UIEditorSearchViewMatchWholeWordCheckBoxText,

		/// <summary>
		///		<para>Replace &amp;All</para>
		/// </summary>
		UIEditorSearchViewReplaceAllButtonText,

		/// <summary>
		///		<para>&amp;Replace Mode</para>
		/// </summary>
		UIEditorSearchViewReplaceModeText,

		/// <summary>
		///		<para>Re&amp;place Next</para>
		/// </summary>
		UIEditorSearchViewReplaceNextButtonText,

		/// <summary>
		///		<para>Re&amp;place With:</para>
		/// </summary>
		UIEditorSearchViewReplaceWithLabelText,

		/// <summary>
		///		<para>Search &amp;hidden text</para>
		/// </summary>
		UIEditorSearchViewSearchHiddenTextCheckBoxText,

		/// <summary>
		///		<para>Search &amp;Scope</para>
		/// </summary>
		UIEditorSearchViewSearchScopeLabelText,

		/// <summary>
		///		<para>Search &amp;Type</para>
		/// </summary>
		UIEditorSearchViewSearchTypeLabelText,

		/// <summary>
		///		<para>Search &amp;up</para>
		/// </summary>
		UIEditorSearchViewSearchUpCheckBoxText,

		/// <summary>
		///		<para>Add</para>
		/// </summary>
		UIKeyAddText,

		/// <summary>
		///		<para>Backspace</para>
		/// </summary>
		UIKeyBackText,

		/// <summary>
		///		<para>0</para>
		/// </summary>
		UIKeyD0Text,

		/// <summary>
		///		<para>1</para>
		/// </summary>
		UIKeyD1Text,

		/// <summary>
		///		<para>2</para>
		/// </summary>
		UIKeyD2Text,

		/// <summary>
		///		<para>3</para>
		/// </summary>
		UIKeyD3Text,

		/// <summary>
		///		<para>4</para>
		/// </summary>
		UIKeyD4Text,

		/// <summary>
		///		<para>5</para>
		/// </summary>
		UIKeyD5Text,

		/// <summary>
		///		<para>6</para>
		/// </summary>
		UIKeyD6Text,

		/// <summary>
		///		<para>7</para>
		/// </summary>
		UIKeyD7Text,

		/// <summary>
		///		<para>8</para>
		/// </summary>
		UIKeyD8Text,

		/// <summary>
		///		<para>9</para>
		/// </summary>
		UIKeyD9Text,

		/// <summary>
		///		<para>Decimal</para>
		/// </summary>
		UIKeyDecimalText,

		/// <summary>
		///		<para>Delete</para>
		/// </summary>
		UIKeyDeleteText,

		/// <summary>
		///		<para>Divide</para>
		/// </summary>
		UIKeyDivideText,

		/// <summary>
		///		<para>Down Arrow</para>
		/// </summary>
		UIKeyDownText,

		/// <summary>
		///		<para>Escape</para>
		/// </summary>
		UIKeyEscapeText,

		/// <summary>
		///		<para>Insert</para>
		/// </summary>
		UIKeyInsertText,

		/// <summary>
		///		<para>Left Arrow</para>
		/// </summary>
		UIKeyLeftText,

		/// <summary>
		///		<para>Left Windows</para>
		/// </summary>
		UIKeyLWinText,

		/// <summary>
		///		<para>Multiply</para>
		/// </summary>
		UIKeyMultiplyText,

		/// <summary>
		///		<para>NumPad0</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad0Text,

		/// <summary>
		///		<para>NumPad1</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad1Text,

		/// <summary>
		///		<para>NumPad2</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad2Text,

		/// <summary>
		///		<para>NumPad3</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad3Text,

		/// <summary>
		///		<para>NumPad4</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad4Text,

		/// <summary>
		///		<para>NumPad5</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad5Text,

		/// <summary>
		///		<para>NumPad6</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad6Text,

		/// <summary>
		///		<para>NumPad7</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad7Text,

		/// <summary>
		///		<para>NumPad8</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad8Text,

		/// <summary>
		///		<para>NumPad9</para>
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Num")]
		UIKeyNumPad9Text,

		/// <summary>
		///		<para>OemCloseBrackets</para>
		/// </summary>
		UIKeyOemCloseBracketsText,

		/// <summary>
		///		<para>OemComma</para>
		/// </summary>
		UIKeyOemCommaText,

		/// <summary>
		///		<para>OemMinus</para>
		/// </summary>
		UIKeyOemMinusText,

		/// <summary>
		///		<para>OemOpenBrackets</para>
		/// </summary>
		UIKeyOemOpenBracketsText,

		/// <summary>
		///		<para>OemPeriod</para>
		/// </summary>
		UIKeyOemPeriodText,

		/// <summary>
		///		<para>OemPipe</para>
		/// </summary>
		UIKeyOemPipeText,

		/// <summary>
		///		<para>Oem Plus</para>
		/// </summary>
		UIKeyOemPlusText,

		/// <summary>
		///		<para>OemQuestion</para>
		/// </summary>
		UIKeyOemQuestionText,

		/// <summary>
		///		<para>OemQuotes</para>
		/// </summary>
		UIKeyOemQuotesText,

		/// <summary>
		///		<para>OemSemicolon</para>
		/// </summary>
		UIKeyOemSemicolonText,

		/// <summary>
		///		<para>OemTilde</para>
		/// </summary>
		UIKeyOemTildeText,

		/// <summary>
		///		<para>Page Down</para>
		/// </summary>
		UIKeyPageDownText,

		/// <summary>
		///		<para>Page Up</para>
		/// </summary>
		UIKeyPageUpText,

		/// <summary>
		///		<para>Pause</para>
		/// </summary>
		UIKeyPauseText,

		/// <summary>
		///		<para>Enter</para>
		/// </summary>
		UIKeyReturnText,

		/// <summary>
		///		<para>Right Arrow</para>
		/// </summary>
		UIKeyRightText,

		/// <summary>
		///		<para>Right Windows</para>
		/// </summary>
		UIKeyRWinText,

		/// <summary>
		///		<para>Subtract</para>
		/// </summary>
		UIKeySubtractText,

		/// <summary>
		///		<para>Up Arrow</para>
		/// </summary>
		UIKeyUpText,

		/// <summary>
		///		<para>_Copy</para>
		/// </summary>
		UIMenuItemCopyText,

		/// <summary>
		///		<para>Cu_t</para>
		/// </summary>
		UIMenuItemCutText,

		/// <summary>
		///		<para>_Delete</para>
		/// </summary>
		UIMenuItemDeleteText,

		/// <summary>
		///		<para>_Paste</para>
		/// </summary>
		UIMenuItemPasteText,

		/// <summary>
		///		<para>Select Al_l</para>
		/// </summary>
		UIMenuItemSelectAllText,

		/// <summary>
		///		<para>Redo</para>
		/// </summary>
		UIMenuItemRedoText,

		/// <summary>
		///		<para>Undo</para>
		/// </summary>
		UIMenuItemUndoText,
				
		/// <summary>
		///		<para>Alt</para>
		/// </summary>
		UIModifierKeysAltText,
		
		/// <summary>
		///		<para>Ctrl</para>
		/// </summary>
		UIModifierKeysControlText,
		
		/// <summary>
		///		<para>+</para>
		/// </summary>
		UIModifierKeysDelimiterText,
		
		/// <summary>
		///		<para>Shift</para>
		/// </summary>
		UIModifierKeysShiftText,

		/// <summary>
		///		<para>Page</para>
		/// </summary>
		UIPrinterPageNumberText,

		/// <summary>
		///		<para>Print Preview</para>
		/// </summary>
		UIPrintPreviewWindowTitle
		
	}

}
