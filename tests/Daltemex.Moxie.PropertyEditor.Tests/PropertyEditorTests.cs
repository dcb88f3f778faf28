/*
 * Tests the property editor. It covers descriptor providers per target type and the descriptors
 * shared by several targets, the category tree with its parent rules and cloning, the descriptor
 * comparer, and the value validator manager. It also covers the property dialog view model wired
 * to a category list, a property grid and a settings store. Zone, TextZone and ImageZone are the
 * edited targets; ZoneProvider and TextZoneProvider supply descriptors for Zone and TextZone only.
 * AtMost, Settings and RecordingCommand give the dialog test a validator, an in-memory settings
 * store and a command that records what it is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Daltemex.Moxie.BachelorMode;
using Daltemex.Moxie.PropertyEditor;
using Xunit;

namespace Daltemex.Moxie.PropertyEditor.Tests
{
    public class Zone
    {
        public double Width { get; set; }
        public string Name { get; set; }
    }

    public class TextZone : Zone
    {
        public double FontSize { get; set; }
    }

    public class ImageZone : Zone
    {
    }

    internal sealed class ZoneProvider : PropertyEditDescriptorProvider
    {
        public override Type ForType { get { return typeof(Zone); } }

        /// <summary>
        /// Zone's descriptors are Width and Name; ImageZone has no provider and gets this list
        /// through its base type.
        /// </summary>
        protected override IPropertyEditDescriptor[] OnGetPropertyEditDescriptors()
        {
            return new IPropertyEditDescriptor[]
            {
                new PropertyEditDescriptor("Width") { CategoryLocator = "Size", PropertyType = typeof(double), SortKey = 2 },
                new PropertyEditDescriptor("Name") { CategoryLocator = "Content", PropertyType = typeof(string), SortKey = 1 },
            };
        }
    }

    internal sealed class TextZoneProvider : PropertyEditDescriptorProvider
    {
        public override Type ForType { get { return typeof(TextZone); } }

        /// <summary>
        /// TextZone's list repeats Width but has FontSize instead of Name, so a TextZone gets no
        /// Name descriptor.
        /// </summary>
        protected override IPropertyEditDescriptor[] OnGetPropertyEditDescriptors()
        {
            return new IPropertyEditDescriptor[]
            {
                new PropertyEditDescriptor("Width") { CategoryLocator = "Size", PropertyType = typeof(double) },
                new PropertyEditDescriptor("FontSize") { CategoryLocator = "Text", PropertyType = typeof(double) },
            };
        }
    }

    internal sealed class AtMost : IPropertyValueValidator
    {
        private readonly double _Max;
        public AtMost(double max) { _Max = max; }
        public string GetValidationMessage(object value)
        {
            // Refuses only double values above the maximum, and any other value, a non-double
            // included, passes with null. With max 100, 500d gives "at most 100".
            return value is double && (double)value > _Max ? "at most " + _Max : null;
        }
    }

    internal sealed class Settings : IBachelorModeService
    {
        /// <summary>
        /// Holds the stored strings by key; the dialog test reads the saved category from here.
        /// </summary>
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public void SetValue(string key, string value) { Values[key] = value; }
        public bool TryGetValue(string key, out string value) { return Values.TryGetValue(key, out value); }
        public bool ContainsKey(string key) { return Values.ContainsKey(key); }
        public bool Remove(string key) { return Values.Remove(key); }
    }

    internal sealed class RecordingCommand : ICommand
    {
        public readonly List<object> Parameters = new List<object>();
        /// <summary>
        /// Empty accessors, because whether the command can run never changes: CanExecute always
        /// answers true.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) { return true; }
        /// <summary>
        /// Keeps every parameter in call order.
        /// </summary>
        public void Execute(object parameter) { Parameters.Add(parameter); }
    }

    public class PropertyEditorTests
    {
        [Fact]
        public void Targets_of_several_types_share_the_descriptors_their_closest_providers_both_give()
        {
            // Registration goes to the static factory, so it stays in place for later tests in the
            // same process.
            PropertyEditDescriptorFactory.Register(new ZoneProvider());
            PropertyEditDescriptorFactory.Register(new TextZoneProvider());

            // A lone TextZone uses TextZoneProvider's list as it stands: Width, then FontSize.
            var text = PropertyEditDescriptorFactory.GetPropertyEditDescriptorIntersection(new object[] { new TextZone() }).Select(d => d.Name);
            Assert.Equal(new[] { "Width", "FontSize" }, text);

            // The image zone has no provider of its own and takes its base type's.
            var both = PropertyEditDescriptorFactory.GetPropertyEditDescriptorIntersection(new object[] { new TextZone(), new ImageZone() }).Select(d => d.Name);
            // TextZone gives Width and FontSize, ImageZone gives Zone's Width and Name, and only
            // Width is in both.
            Assert.Equal(new[] { "Width" }, both);

            // A string has no provider, so nothing is shared.
            Assert.Empty(PropertyEditDescriptorFactory.GetPropertyEditDescriptorIntersection(new object[] { new TextZone(), "not a zone" }));
            // An empty descriptor name is refused.
            Assert.Throws<ArgumentException>(() => new PropertyEditDescriptor(""));
        }

        [Fact]
        public void A_category_tree_keeps_one_parent_per_category_and_a_clone_copies_the_settings_under_its_new_name()
        {
            var root = new Category("~Root~");
            var content = new Category("Content") { DisplayName = "Content", SortKey = 3, IsExpanded = true, IconSource = new Uri("http://127.0.0.1/icon.png") };
            root.AddChildCategory(content);
            // Adding a child sets its Parent.
            Assert.Same(root, content.Parent);
            Assert.Same(content, root.Children.Single());

            // content already has a parent, so adding it under another category throws.
            Assert.Throws<InvalidOperationException>(() => new Category("Other").AddChildCategory(content));
            // root has no parent but is content's ancestor, so making it content's child would
            // form a loop, and the call throws.
            Assert.Throws<InvalidOperationException>(() => content.AddChildCategory(root));
            // Removing returns true and clears Parent.
            Assert.True(root.RemoveChildCategory(content));
            Assert.Null(content.Parent);

            // The clone takes the new name and copies the sort key, expansion state and icon.
            var clone = CategoryCloner.GetClone(content, "Copy");
            Assert.Equal("Copy", clone.Name);
            Assert.Equal(3, clone.SortKey);
            Assert.True(clone.IsExpanded);
            Assert.Equal(content.IconSource, clone.IconSource);
            // A blank clone name is refused.
            Assert.Throws<ArgumentException>(() => CategoryCloner.GetClone(content, "  "));
        }

        [Fact]
        public void A_category_without_an_icon_or_with_a_relative_icon_can_be_cloned()
        {
            // A null icon stays null in the clone.
            Assert.Null(CategoryCloner.GetClone(new Category("Content"), "Copy").IconSource);

            var relative = new Uri("Images/icon.png", UriKind.Relative);
            // A relative Uri is copied into the clone and equals the original.
            Assert.Equal(relative, CategoryCloner.GetClone(new Category("Content") { IconSource = relative }, "Copy").IconSource);
        }

        [Fact]
        public void Descriptors_of_different_property_types_sort_the_same_way_whichever_comes_first()
        {
            var comparer = new PropertyEditDescriptorBasicComparer();
            var width = new PropertyEditDescriptor("Width") { CategoryLocator = "Size", PropertyType = typeof(double) };
            var name = new PropertyEditDescriptor("Name") { CategoryLocator = "Content", PropertyType = typeof(string) };

            // Reversing the arguments must flip the sign: if width before name is negative, name
            // before width must be positive.
            Assert.Equal(-Math.Sign(comparer.Compare(width, name)), Math.Sign(comparer.Compare(name, width)));
            // The two differ in name, type and category, so they must not compare as equal.
            Assert.NotEqual(0, comparer.Compare(width, name));
        }

        [Fact]
        public void The_validators_of_a_property_answer_with_the_first_refusal_in_the_order_they_were_added()
        {
            var manager = new PropertyValueValidatorManager();
            // Two validators on the same property; they run in the order added.
            manager.AddValueValidator("Width", new AtMost(100));
            manager.AddValueValidator("Width", new AtMost(10));

            // 500 fails both, and the first added, AtMost(100), answers.
            Assert.Equal("at most 100", manager.GetValidationMessage("Width", 500d));
            // 50 passes AtMost(100) but fails AtMost(10), so the second message is returned.
            Assert.Equal("at most 10", manager.GetValidationMessage("Width", 50d));
            Assert.True(manager.IsValid("Width", 5d));
            // A property with no validators answers null.
            Assert.Null(manager.GetValidationMessage("Height", 500d));
        }

        [Fact]
        public void The_dialog_shows_the_selected_categorys_targets_sets_values_on_all_of_them_and_remembers_the_category()
        {
            // The two targets start with different widths, 10 and 20.
            var first = new Zone { Width = 10, Name = "a" };
            var second = new Zone { Width = 20, Name = "b" };
            var size = new Category("Size");
            var content = new Category("Content");
            var root = new Category("~Root~");
            root.AddChildCategory(content);
            root.AddChildCategory(size);
            // Only the Size mapping carries descriptors and a validator manager; the Content
            // mapping sets neither.
            var sizeDescriptors = new IPropertyEditDescriptor[] { new PropertyEditDescriptor("Width") { PropertyType = typeof(double) } };
            var validators = new PropertyValueValidatorManager();
            validators.AddValueValidator("Width", new AtMost(100));
            // Each mapping ties a category to a Shim built from both targets and that category's
            // descriptors.
            var mappings = new[]
            {
                new CategoryTargetPropertyMapping { Category = content, Target = new Shim(new object[] { first, second }, new IPropertyEditDescriptor[] { new PropertyEditDescriptor("Name") }) },
                new CategoryTargetPropertyMapping { Category = size, Target = new Shim(new object[] { first, second }, sizeDescriptors), PropertyEditDescriptors = sizeDescriptors, PropertyValueValidatorManager = validators },
            };
            var settings = new Settings();
            var grid = new PropertyGridViewModel();
            var query = new RecordingCommand();
            grid.PropertyGridItemsQueryConfigCommand = query;
            var list = new CategoryListViewModel(root);
            // The last argument names the editor and prefixes its settings key.
            var dialog = new PropertyDialogViewModel(mappings, list, grid, settings, "Test editor");
            // Selecting a category switches the grid to that mapping's target and saves the
            // category name under "Test editor.SelectedCategory".
            list.SelectedItem = size;
            Assert.Same(mappings[1].Target, grid.Target);
            Assert.Equal("Size", settings.Values["Test editor.SelectedCategory"]);

            var changes = new List<TargetPropertyChangeInfo>();
            grid.Target.TargetPropertyChanged += (s, e) => changes.AddRange(e.Info);
            // The grid's target describes itself through ICustomTypeDescriptor, with one property
            // per descriptor.
            var width = ((ICustomTypeDescriptor)grid.Target).GetProperties()["Width"];
            // The targets hold different widths, and reading returns the first target's value, 10.
            Assert.Equal(10d, width.GetValue(grid.Target));
            // Writing sets every target, so both widths become 40.
            width.SetValue(grid.Target, 40d);
            Assert.Equal(new[] { 40d, 40d }, new[] { first.Width, second.Width });
            // One change per target, in target order, with the old values 10 and 20.
            Assert.Equal(new object[] { 10d, 20d }, changes.Select(c => c.OldValue));
            // The grid's query command got one parameter: a tuple of the changed descriptor, the
            // new value, a descriptor array and one more object.
            var parameter = Assert.IsType<Tuple<IPropertyEditDescriptor, object, IPropertyEditDescriptor[], object>>(Assert.Single(query.Parameters));
            Assert.Equal("Width", parameter.Item1.Name);
            Assert.Equal(40d, parameter.Item2);

            // 500 breaks AtMost(100), so the write throws an ArgumentException whose message
            // starts with the validator's message.
            var refused = Assert.Throws<ArgumentException>(() => width.SetValue(grid.Target, 500d));
            Assert.StartsWith("at most 100", refused.Message);
            // The refused value reached no target, so the first still holds 40.
            Assert.Equal(40d, first.Width);

            // Opened again, the dialog selects the category it showed last.
            var again = new CategoryListViewModel(root);
            new PropertyDialogViewModel(mappings, again, new PropertyGridViewModel(), settings, "Test editor");
            Assert.Same(size, again.SelectedItem);

            // Cleanup detaches the grid from its target.
            dialog.Cleanup();
            Assert.Null(grid.Target);
        }
    }
}
