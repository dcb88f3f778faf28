/*
 * Exercises parts of the layout designer without a running designer: range and numeric validators
 * and the per-category validator managers built from property descriptors, the fixed lists of
 * media and web zone kinds and the renderer each kind maps to, the player picker's view model
 * driven through a minimal view, and a dimension ribbon command that asks a zone property manager
 * to change a property type. The picker test needs a live data server fixture and waits on it for
 * the player's name, while the ribbon test calls WpfTypes.Register before its test runs. Each test
 * class builds its own objects and shares no state with the others.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Design;
using Daltemex.Presentation.Design.Dialogs;
using Strings = Daltemex.Presentation.Design.Properties.Resources;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Design.Views.Ribbon.Dimensions;
using Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Players;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Xunit;

namespace Daltemex.LayoutDesigner.Tests
{
    /// <summary>
    /// Each validator returns null for an acceptable value and a resource message naming the reason
    /// otherwise, so the asserts compare against those resource strings rather than literal text.
    /// </summary>
    public class ValidatorTests
    {
        [Fact]
        public void DoubleRangeValidatorKeepsValuesInsideItsBounds()
        {
            // Both bounds are inclusive: 0.0 and 100.0 pass below, while -0.5 and 100.5 lie just
            // outside and get the minimum and maximum messages.
            var validator = new DoubleRangeValidator(0.0, 100.0);

            Assert.Null(validator.GetValidationMessage(0.0));
            Assert.Null(validator.GetValidationMessage(100.0));
            Assert.Equal(Strings.DoubleRangeValidatorValueLessThanMinimum, validator.GetValidationMessage(-0.5));
            Assert.Equal(Strings.DoubleRangeValidatorValueMoreThanMaximum, validator.GetValidationMessage(100.5));
            // A boxed int is refused, not converted.
            Assert.Equal(Strings.DoubleRangeValidatorValueNotDouble, validator.GetValidationMessage(5));
            // Gives the not-a-double assert above its meaning by requiring the resource text it is
            // compared with to hold some text.
            Assert.False(string.IsNullOrEmpty(Strings.DoubleRangeValidatorValueNotDouble));
        }

        [Fact]
        public void WidthAndHeightMayNotBeNegative()
        {
            // Zero is the lowest accepted width or height and 1920.0 passes; null is reported as
            // not a double rather than accepted.
            var validator = new WidthHeightPropertyValidator();

            Assert.Null(validator.GetValidationMessage(0.0));
            Assert.Null(validator.GetValidationMessage(1920.0));
            Assert.Equal(Strings.DoubleRangeValidatorValueLessThanMinimum, validator.GetValidationMessage(-1.0));
            Assert.Equal(Strings.DoubleRangeValidatorValueNotDouble, validator.GetValidationMessage(null));
        }

        [Fact]
        public void AxisRangeAcceptsNumbersOrNothing()
        {
            // Works on text: an empty string is accepted, numeric text passes, and any other text
            // gets the must-be-numeric message.
            var validator = new AxisMaximumRangeValidator();

            Assert.Null(validator.GetValidationMessage(string.Empty));
            Assert.Null(validator.GetValidationMessage("42"));
            Assert.Equal(Strings.ValueMustBeNumeric, validator.GetValidationMessage("forty"));
        }

        [Fact]
        public void EachCategoryGetsTheRulesOfItsProperties()
        {
            // Three descriptors share the Reflection prefix; the first two are expected to receive
            // validators and the bare Reflection one none.
            var descriptors = new IPropertyEditDescriptor[]
            {
                new PropertyEditDescriptor("ReflectionHeight"),
                new PropertyEditDescriptor("ReflectionDistance"),
                new PropertyEditDescriptor("Reflection"),
            };
            // The manager holds validators by property name, so each later query passes the name
            // together with the value.
            var reflection = PropertyValidationFactory.BuildProperyValidatorManager(new Category("Reflection"), descriptors);

            // 150.0 is over the height's upper bound yet accepted for distance, so the two
            // properties get different ranges; distance still refuses -1.0.
            Assert.Equal(Strings.DoubleRangeValidatorValueMoreThanMaximum, reflection.GetValidationMessage("ReflectionHeight", 150.0));
            Assert.Null(reflection.GetValidationMessage("ReflectionDistance", 150.0));
            Assert.Equal(Strings.DoubleRangeValidatorValueLessThanMinimum, reflection.GetValidationMessage("ReflectionDistance", -1.0));
            Assert.False(reflection.HasValidator("Reflection"));

            // The axis range names are matched whatever their case; both axes share the rules.
            var axis = PropertyValidationFactory.BuildProperyValidatorManager(new Category("ChartAxisYPrimary"),
                new IPropertyEditDescriptor[] { new PropertyEditDescriptor("maxvalue"), new PropertyEditDescriptor("FontSize") });
            // The lower-case maxvalue still receives the numeric check, and FontSize in the same
            // category gets a range whose maximum lies below 101.0.
            Assert.Equal(Strings.ValueMustBeNumeric, axis.GetValidationMessage("maxvalue", "x"));
            Assert.Equal(Strings.DoubleRangeValidatorValueMoreThanMaximum, axis.GetValidationMessage("FontSize", 101.0));

            // A category without rules gets none, and the names are case-sensitive elsewhere.
            var other = PropertyValidationFactory.BuildProperyValidatorManager(new Category("reflection"), descriptors);
            // The lower-case category name matches no rule set, so even ReflectionHeight is left
            // without a validator.
            Assert.False(other.HasValidator("ReflectionHeight"));
        }
    }

    /// <summary>
    /// Checks the fixed lists of zone kinds offered in the designer and the renderer value chosen
    /// for each category and player or browser pair.
    /// </summary>
    public class ZoneKindTests
    {
        [Fact]
        public void MediaZoneKindsChooseTheirRenderer()
        {
            var kinds = MediaZoneTypeWrapper.SupportedMediaZoneTypeWrappers;

            // Media Player 4K is offered only with the native renderer; each other player in both categories.
            Assert.DoesNotContain(kinds, k => k.MediaPlayer == MediaPlayerTypes.MediaPlayer4K && k.FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default);
            // The exact count makes the test fail if any kind is added to or dropped from the
            // list.
            Assert.Equal(7, kinds.Count);
            Assert.All(kinds.Where(k => k.MediaPlayer == MediaPlayerTypes.MediaPlayer), k => Assert.True(k.IsEnabled));
            // Whether the VLC kinds are enabled depends on the machine, so the expected value is
            // read from VlcHelper instead of being fixed.
            Assert.All(kinds.Where(k => k.MediaPlayer == MediaPlayerTypes.VLC), k => Assert.Equal(VlcHelper.IsVlcInstalled(), k.IsEnabled));

            // Under Default the WPF media player renderer is expected even for VLC; under ActiveX
            // the MediaPlayer kind maps to the shared DirectX renderer while Mpv gets the WPF
            // player.
            Assert.Equal(MediaRenderer.WPF_MEDIAPLAYER, new MediaZoneTypeWrapper(MediaZoneFeaturesAndRenderingCategory.Default, MediaPlayerTypes.VLC, true).GetMediaRendererType());
            Assert.Equal(MediaRenderer.MF_SHARED_DX_RENDERER, new MediaZoneTypeWrapper(MediaZoneFeaturesAndRenderingCategory.ActiveX, MediaPlayerTypes.MediaPlayer, true).GetMediaRendererType());
            Assert.Equal(MediaRenderer.WPF_MEDIAPLAYER, new MediaZoneTypeWrapper(MediaZoneFeaturesAndRenderingCategory.ActiveX, MediaPlayerTypes.Mpv, true).GetMediaRendererType());
        }

        [Fact]
        public void WebZoneKindsChooseTheirRenderer()
        {
            var kinds = WebZoneTypeWrapper.SupportedWebZoneTypeWrappers;

            // Distinct keeps the order in which values first appear, so this also pins the order
            // of browsers in the list.
            Assert.Equal(new[] { WebBrowserType.IE, WebBrowserType.Gecko, WebBrowserType.Chromium }, kinds.Select(k => k.Browser).Distinct().ToArray());
            Assert.Equal(6, kinds.Count);
            Assert.Equal(WebRendererType.GECKO_LIGHT, new WebZoneTypeWrapper(WebZoneFeaturesAndRenderingCategory.WpfDaltemexSnapshotMethod, WebBrowserType.Gecko).GetWebRendererType());
            Assert.Equal(WebRendererType.CHROMIUM_INTEROP, new WebZoneTypeWrapper(WebZoneFeaturesAndRenderingCategory.NativeWinFormHosted, WebBrowserType.Chromium).GetWebRendererType());
            // Checks the renderer expected when the browser is given as a number cast to the enum
            // rather than as a named member.
            Assert.Equal(WebRendererType.IE_LIGHT, new WebZoneTypeWrapper(WebZoneFeaturesAndRenderingCategory.NativeWinFormHosted, (WebBrowserType)9).GetWebRendererType());
        }
    }

    /// <summary>
    /// Drives the player picker's view model through PickerWindow, which only stores the result it
    /// is closed with.
    /// </summary>
    public class PlayerPickerTests
    {
        /// <summary>
        /// The view model is expected to assign itself to Model in its constructor, asserted below,
        /// and to call Close when OK runs.
        /// </summary>
        sealed class PickerWindow : ISelectPlayerView
        {
            public bool? Result;

            public ISelectPlayerViewModel Model { get; set; }

            public void Close(bool? result)
            {
                Result = result;
            }
        }

        [Fact]
        public void ThePickerClosesWithTheChosenPlayerOnly()
        {
            using (var fixture = new DataServerFixture())
            {
                var connection = fixture.Connect();
                // Folder creation and publishing run through fixture.On, as every connection call
                // in these tests does; the PlayerFolder it returns is then read on the test
                // thread.
                var player = fixture.On(() =>
                {
                    var folder = connection.EnsureFullPath("||Players|Lobby");
                    // The player's Name is expected to come from this published item, which is why
                    // the test waits for it below instead of asserting at once.
                    connection.AppendPublishItem(connection.EnsureFullPath("||Players|Lobby|Data"),
                        new BackboneDataItem("Name", "Lobby screen", BackboneDataType.StringDataType));
                    return new PlayerFolder(connection, folder);
                });
                Assert.Equal("||Players|Lobby", player.BackboneLocator);
                DataServerFixture.WaitFor(() => player.Name == "Lobby screen");

                var window = new PickerWindow();
                var model = new SelectPlayerViewModel(window);
                Assert.Same(model, window.Model);
                // With no player selected the OK command cannot run.
                Assert.False(model.OKCommand.CanExecute(null));

                window.Model.SelectedPlayer = player;
                Assert.True(model.OKCommand.CanExecute(null));
                // Running OK closes the view with true, which PickerWindow keeps in Result.
                model.OKCommand.Execute(null);
                Assert.True(window.Result);

                // Anything but a player clears the choice.
                window.Model.SelectedPlayer = "Lobby";
                // Assigning a string through the view clears SelectedPlayer to null rather than
                // storing it, so OK is disabled again.
                Assert.Null(model.SelectedPlayer);
                Assert.False(model.OKCommand.CanExecute(null));
            }
        }
    }

    public class DimensionRibbonTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this registration runs before every test of
        /// the class.
        /// </summary>
        public DimensionRibbonTests()
        {
            WpfTypes.Register();
        }

        sealed class DimensionView : IDimensionPropertiesView
        {
            public IDimensionPropertiesViewModel Model { get; set; }
        }

        /// <summary>
        /// Stores the property type requested through TryChangePropertyType and ignores every other
        /// call; GetPropertyType always reports Static.
        /// </summary>
        sealed class ZoneManager : IZonePropertyManager
        {
            /// <summary>
            /// Stays Unset unless TryChangePropertyType is called, so the final assert fails if the
            /// command never reaches the manager.
            /// </summary>
            public PropertyType Requested = PropertyType.Unset;
            public event System.EventHandler<PropertyTypeChangedEventArgs> ItemPropertyTypeChanged { add { } remove { } }
            public IList<PropertyWrapper> PropertyWrappers { get; } = new List<PropertyWrapper>();
            public IItemList<DependencyObject> SelectedItems { get; } = new ItemList<DependencyObject>();
            public void ClearPropertyExtension(DependencyObject target, DependencyProperty property) { }
            public void SetProperty(IEnumerable<DependencyObject> zones, DependencyProperty property, object value) { }
            public void SetProperty(DependencyObject target, DependencyProperty property, object value) { }
            public bool TrySetProperty(DependencyObject target, DependencyProperty property, object value) { return false; }
            public void SetBinding(DependencyObject target, DependencyProperty property, PropertyBinding binding) { }
            public void SetAnimation(DependencyObject target, DependencyProperty property, System.Windows.Media.Animation.AnimationTimeline animation) { }
            public PropertyType GetPropertyType(DependencyObject target, DependencyProperty property) { return PropertyType.Static; }
            public bool CanSetProperty(DependencyObject target, DependencyProperty property) { return true; }
            public bool TryChangePropertyType(IEnumerable<DependencyObject> targets, DependencyProperty property, PropertyType propertyType)
            {
                Requested = propertyType;
                return true;
            }
        }

        [Fact]
        public void TheTypeMenuSwitchesADimensionToAnimated()
        {
            var manager = new ZoneManager();
            var model = new DimensionPropertiesViewModel(new DimensionView(), manager);
            // Registering the same name on the same owner type twice throws, so only one test in
            // this class may register Top this way.
            var top = DependencyProperty.Register("Top", typeof(double), typeof(DimensionRibbonTests));

            // The command takes the PropertyWrapper as its parameter and is expected to request
            // Animated from the wrapper's manager.
            model.ChangePropertyTypeAnimated.Execute(new PropertyWrapper("Top", null, top, default(PropertyGroup), manager));
            Assert.Equal(PropertyType.Animated, manager.Requested);
        }
    }
}
