/*
 * Calls the builder's WPF converters and validation rules directly, as a binding would, on
 * playlists built in memory. DataDriven makes a data-driven root with one default rule, which the
 * rule-column and data-column tests use as a parent. Rows turns the rule converter's output into
 * "VariableA VariableB" strings, so a whole rule list can be compared in one assert.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Daltemex.Presentation;
using Daltemex.Presentation.Playlists;
using Xunit;

namespace Daltemex.Playlists.Builder.Tests
{
    /// <summary>
    /// The builder's converters and validation rules (the tree's rule column and data columns, the action dialog's event
    /// names and order, the property dialogs' name and selector checks), called as WPF calls them.
    /// </summary>
    public class ConverterTests
    {
        public ConverterTests()
        {
            // Runs before every test, since xUnit creates a new instance for each one.
            WpfTypes.Register();
        }

        private static Playlist DataDriven()
        {
            var root = new Playlist(null, PlaylistType.DataDriven, null);
            // VariableB is stored as "True"; the rule column shows it as "Yes".
            root.DefaultPlaybackRules.Add(new LogicExpression { VariableA = "Weather:Sunny", VariableB = "True" });
            return root;
        }

        private static object[] Rows(object value)
        {
            // The cast fails the test if the converter gives anything other than an
            // ObservableCollection of LogicExpression.
            return ((ObservableCollection<LogicExpression>)new RuleSourceConverter().Convert(value, typeof(object), null, CultureInfo.InvariantCulture))
                .Select(e => e.VariableA + " " + e.VariableB).ToArray();
        }

        [Fact]
        public void The_rule_column_shows_the_rules_that_decide_whether_an_item_plays()
        {
            var parent = DataDriven();
            // InheritFromParent shows the parent's default rules, with the stored "True" shown as
            // Yes.
            var item = new PlayItem(parent) { RuleMode = RuleUsageType.InheritFromParent };
            Assert.Equal(new object[] { "Weather:Sunny Yes" }, Rows(item));

            item.RuleMode = RuleUsageType.UserDefined;
            item.PlaybackRules.Add(new LogicExpression { VariableA = "DayOfTheWeek", VariableB = "6" });
            // A user-defined rule on DayOfTheWeek shows the day name in quotes: a stored 6 appears
            // as 'Saturday'.
            Assert.Equal(new object[] { "DayOfTheWeek 'Saturday'" }, Rows(item));

            item.RuleMode = RuleUsageType.TrueOnly;
            // TrueOnly replaces the rules with a fixed message.
            Assert.Equal(new object[] { "This item will not be filtered. " }, Rows(item));

            // A value that is not an item gives an error row instead of throwing.
            Assert.Equal(new object[] { "Failed to build your expression.. " }, Rows("not an item"));
            // The stored rules are not changed by showing them.
            Assert.Equal("6", item.PlaybackRules[0].VariableB);
        }

        [Fact]
        public void Data_columns_show_for_the_items_of_data_driven_playlists()
        {
            var converter = new DataColumnIsVisibleConverter();
            // The converter's result is compared as its text, Visible or Collapsed.
            Func<PlayItem, string> visibility = item => converter.Convert(new object[] { item }, typeof(object), null, CultureInfo.InvariantCulture).ToString();
            var data = DataDriven();
            var time = new Playlist(null, PlaylistType.TimeBased, null);

            // Anything directly under a data-driven playlist shows the data columns, whatever its
            // own kind. They collapse under a time-based parent, for an out-of-range playlist even
            // under a data-driven parent, and for a null item.
            Assert.Equal("Visible", visibility(new PlayItem(data)));
            Assert.Equal("Visible", visibility(new Playlist(data, PlaylistType.Gallery, null)));
            Assert.Equal("Visible", visibility(new Playlist(data, PlaylistType.TimeBased, null)));
            Assert.Equal("Collapsed", visibility(new Playlist(time, PlaylistType.TimeBased, null)));
            Assert.Equal("Collapsed", visibility(new Playlist(data, PlaylistType.OutOfRange, null)));
            Assert.Equal("Collapsed", converter.Convert(new object[] { null }, typeof(object), null, CultureInfo.InvariantCulture).ToString());
        }

        [Fact]
        public void Data_columns_collapse_while_the_binding_holds_no_item_yet()
        {
            var converter = new DataColumnIsVisibleConverter();
            // A plain object, standing for a binding that has no item yet, collapses the columns
            // instead of throwing.
            Assert.Equal("Collapsed", converter.Convert(new object[] { new object() }, typeof(object), null, CultureInfo.InvariantCulture).ToString());
        }

        [Fact]
        public void The_action_dialog_names_the_events_and_lists_them_in_playing_order()
        {
            var converter = new PlaylistEventConverter();
            // Known events map to readable names; an unknown name gives null.
            Assert.Equal("Play Item Started", converter.Convert(PlayItem.PlayStartEvent, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("Playlist Inactivity Timeout", converter.Convert(Playlist.InactivityEvent, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Null(converter.Convert("other", typeof(string), null, CultureInfo.InvariantCulture));

            var events = EventManager.GetPresentationEventsForOwner(typeof(Playlist)).ToList();
            // The comparer orders item start and end first, then child start and end, then out of
            // range, then inactivity.
            events.Sort(new PlaylistEventSortComparer().Compare);
            Assert.Equal(new[] { PlayItem.PlayStartEvent, PlayItem.PlayEndEvent, Playlist.ChildStartEvent, Playlist.ChildEndEvent, Playlist.OutOfRangeEvent, Playlist.InactivityEvent }, events);
        }

        private static bool IsValid(object validationResult)
        {
            // Reads IsValid through reflection, so the helper only needs the result to have a bool
            // IsValid property.
            return (bool)validationResult.GetType().GetProperty("IsValid").GetValue(validationResult, null);
        }

        [Fact]
        public void Playlist_names_and_selector_locations_are_checked()
        {
            var name = new ValidPlaylistNameValidationRule();
            Assert.False(IsValid(name.Validate(string.Empty, CultureInfo.InvariantCulture)));
            Assert.True(IsValid(name.Validate("Lobby", CultureInfo.InvariantCulture)));

            var selector = new ValidSelectorValidationRule();
            // A server locator, a web address and null all pass; a relative Windows path fails.
            Assert.True(IsValid(selector.Validate("||Data|Media|Clip.mp4", CultureInfo.InvariantCulture)));
            Assert.True(IsValid(selector.Validate("http://127.0.0.1/feed", CultureInfo.InvariantCulture)));
            Assert.True(IsValid(selector.Validate(null, CultureInfo.InvariantCulture)));
            Assert.False(IsValid(selector.Validate("Media\\Clip.mp4", CultureInfo.InvariantCulture)));
        }
    }
}
