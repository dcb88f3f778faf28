/*
 * Registers the designer's editable properties for clock zones and directory zones, one
 * CreatePropertyWrapper call per dependency property, each placed in a PropertyGroup. For clocks,
 * several wrappers get ValueChanged handlers that set IsEnabled on flag objects held in fields of
 * this partial class. The Dependency of each such flag is then passed to the wrappers registered
 * after it, which ties one property's value to the properties that follow it. Flags such as
 * _clockType_CustomAnalog are shared by many wrappers. Directory zone properties are registered
 * with no dependency arguments, so none of them is linked to another.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Markup;
using DevComponents.WpfRibbon;
using DevComponents.WpfDock;
using Daltemex.Backbone;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Controls.Dialogs;
using Daltemex.Presentation.Design;
using Daltemex.Presentation.Effects;
using Daltemex.Presentation.Zones;
using Daltemex.Common;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Transitions;
using Daltemex.Moxie.ContentLogging.Configuration;
using Path = System.Windows.Shapes.Path;
using DevComponents.WpfRibbon.Editors;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Content layout designer. 
    /// </summary>
    internal sealed partial class LayoutDesigner : IRibbonZoneManager, IEffectManager, IDesignSurfaceZoneManager, IServiceProvider, IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner, IZoneActionManager, IActionManager, IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, IPropertyManager
    {
        /// <summary>
        /// Create <see cref="ClockZone"/> properties.
        /// </summary>
        void CreateClockZoneProperties()
        {
            // The clock type wrapper gets ClockTypeChanged as its change handler. Every later
            // clock wrapper lists a type-specific flag, such as _ClockTypeEnabled_Analog or
            // _clockType_CustomAnalog, as its first dependency.
            CreatePropertyWrapper(ClockZone.ClockTypeProperty, PropertyGroup.Style, _ClockType.Dependency).ValueChanged += ClockTypeChanged;
            // Time zone depends on the time-mode flag, while time offset below is registered with
            // no dependency.
            CreatePropertyWrapper(ClockZone.TimeZoneProperty, PropertyGroup.Style, _ClockTimeModeEnabled.Dependency);
            CreatePropertyWrapper(ClockZone.TimeOffsetProperty, PropertyGroup.Style);
            CreatePropertyWrapper(ClockZone.FormatProperty, PropertyGroup.TextStyle, _ClockTypeEnabled_Text.Dependency);
            
            // Clock mode and timer mode each get a named handler. The parenthesised assignment
            // evaluates to the new wrapper, so the instance kept in _ClockTimerModePw is the same
            // one the handler is attached to.
            CreatePropertyWrapper(ClockZone.ClockModeProperty, PropertyGroup.TextStyle, _clockMode.Dependency).ValueChanged += ClockModeChanged;
            (_ClockTimerModePw = CreatePropertyWrapper(ClockZone.TimerModeProperty, PropertyGroup.TextStyle, _ClockTimerModeEnabled.Dependency)).ValueChanged += ClockTimerModeChanged;
            // Countdown target and count-past settings depend on the timer-mode flag and the
            // target-date flag. Count-past also needs _ClockCountPastTargetEnabled, so it carries
            // three dependencies.
            CreatePropertyWrapper(ClockZone.CountDownDateTimeProperty, PropertyGroup.TextStyle, _ClockTimerModeEnabled.Dependency,_ClockTimerTargetDateTime.Dependency);
            CreatePropertyWrapper(ClockZone.CountPastTargetDateTimeProperty, PropertyGroup.TextStyle, _ClockTimerModeEnabled.Dependency, _ClockTimerTargetDateTime.Dependency, _ClockCountPastTargetEnabled.Dependency);
            // Timer start, stop and control share one pair of dependencies: the timer-mode flag
            // and the start/stop-mode flag.
            CreatePropertyWrapper(ClockZone.TimerStartProperty, PropertyGroup.TextStyle, _ClockTimerModeEnabled.Dependency, _ClockTimerStartStopModeEnabled.Dependency);
            CreatePropertyWrapper(ClockZone.TimerStopProperty, PropertyGroup.TextStyle, _ClockTimerModeEnabled.Dependency, _ClockTimerStartStopModeEnabled.Dependency);
            CreatePropertyWrapper(ClockZone.TimerControlProperty, PropertyGroup.TextStyle, _ClockTimerModeEnabled.Dependency, _ClockTimerStartStopModeEnabled.Dependency);

            // Analog "show" options follow one pattern. GetValueChangeEventHandler is given a flag
            // object, and the wrapper registered right after lists that same flag's Dependency
            // next to the analog flag. The seconds hand, ticks and numbers repeat this pattern
            // below.
            CreatePropertyWrapper(ClockZone.ShowBackgroundProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency).ValueChanged += GetValueChangeEventHandler(_ClockTypeEnabled_Analog_ShowFace);
            CreatePropertyWrapper(ClockZone.ClockColorBackgroundProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency, _ClockTypeEnabled_Analog_ShowFace.Dependency);
            // Hand colour needs only the analog flag; no show flag is involved.
            CreatePropertyWrapper(ClockZone.ClockColorHandsProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency);

            CreatePropertyWrapper(ClockZone.ShowSecondsHandProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency).ValueChanged += GetValueChangeEventHandler(_ClockTypeEnabled_Analog_ShowSecondsHand);
            CreatePropertyWrapper(ClockZone.ClockColorSecondsHandProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency, _ClockTypeEnabled_Analog_ShowSecondsHand.Dependency);

            CreatePropertyWrapper(ClockZone.ShowTicksProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency).ValueChanged += GetValueChangeEventHandler(_ClockTypeEnabled_Analog_ShowTicks);
            CreatePropertyWrapper(ClockZone.ClockColorTicksProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency, _ClockTypeEnabled_Analog_ShowTicks.Dependency);
            
            // The show-numbers flag is shared by three later wrappers: number colour, font family
            // and numeral type.
            CreatePropertyWrapper(ClockZone.ShowNumbersProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency).ValueChanged += GetValueChangeEventHandler(_ClockTypeEnabled_Analog_ShowNumbers);
            CreatePropertyWrapper(ClockZone.ClockColorNumbersProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency, _ClockTypeEnabled_Analog_ShowNumbers.Dependency);
            CreatePropertyWrapper(ClockZone.ClockFontFamilyProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency, _ClockTypeEnabled_Analog_ShowNumbers.Dependency);
            CreatePropertyWrapper(ClockZone.NumeralTypeProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency, _ClockTypeEnabled_Analog_ShowNumbers.Dependency);

            // Glass depends only on the analog flag and has no companion setting.
            CreatePropertyWrapper(ClockZone.ShowGlassProperty, PropertyGroup.Analog, _ClockTypeEnabled_Analog.Dependency);

            //Custom clock properties
            CreatePropertyWrapper(ClockZone.CustomShowClockFaceProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency).ValueChanged += (sender, e) =>
            {
                // The handler reads the value from the wrapper that raised the event and sets the
                // flags used by the face colour and image wrappers registered below.
                var p = sender as PropertyWrapper;
                if (p.Value==null)
                {
                    _clockType_CustomAnalog_FaceImages.IsEnabled = false;
                    return;
                }

                // Unboxing requires the boxed value to be exactly ClockHandCompleteStyle. For
                // example, Color sets the image flag false and the colour flag true, and any value
                // other than Image or Color sets both false.
                var value = (ClockHandCompleteStyle)p.Value;
                _clockType_CustomAnalog_FaceImages.IsEnabled = (value == ClockHandCompleteStyle.Image);
                _clockType_CustomAnalog_FaceColor.IsEnabled = (value == ClockHandCompleteStyle.Color);
            };
            // The face colour and face image wrappers each take one of the two flags set by the
            // handler above.
            CreatePropertyWrapper(ClockZone.CustomClockFaceColorProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_FaceColor.Dependency);
            CreatePropertyWrapper(ClockZone.CustomClockFaceImageProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_FaceImages.Dependency );
            CreatePropertyWrapper(ClockZone.CustomShowTicksProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency).ValueChanged += (sender, e) =>
            {
                // Unlike the style handlers, the ticks handler works with a boolean. True enables
                // the ticks flag, and false or null leaves it disabled.
                var p = sender as PropertyWrapper;
                if (p.Value == null)
                {
                    _clockType_CustomAnalog_Ticks.IsEnabled=false;
                    return;
                }

                // The unbox to bool requires the stored value to be a boxed bool.
                var value =(bool) p.Value;
                _clockType_CustomAnalog_Ticks.IsEnabled = value;
            };

            // Tick colour is enabled only through the flag that the handler above sets.
            CreatePropertyWrapper(ClockZone.CustomTicksColorProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Ticks.Dependency);
            CreatePropertyWrapper(ClockZone.CustomShowNumbersProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency).ValueChanged+= (sender, e) =>
            {
                // This works like the ticks handler: the value true enables the numbers flag,
                // which gates the colour, font family and numeral type wrappers that follow.
                var p = sender as PropertyWrapper;
                if (p.Value == null)
                {
                    _clockType_CustomAnalog_Numbers.IsEnabled=false;
                    return;
                }

                var value =(bool) p.Value;
                _clockType_CustomAnalog_Numbers.IsEnabled = value;
            };
            CreatePropertyWrapper(ClockZone.CustomClockColorNumbersProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Numbers.Dependency);
            CreatePropertyWrapper(ClockZone.CustomClockFontFamilyProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Numbers.Dependency);
            CreatePropertyWrapper(ClockZone.CustomNumeralTypeProperty, PropertyGroup.CustomAnalog, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Numbers.Dependency);


            //Center
            CreatePropertyWrapper(ClockZone.ShowCustomClockCenterProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency).ValueChanged += (sender, e) =>
            {
                // The center style drives three flags, and a null value clears all of them before
                // returning.
                var p = sender as PropertyWrapper;
                if (p.Value == null)
                {
                    _clockType_CustomAnalog_Center_Image.IsEnabled = false;
                    _clockType_CustomAnalog_Center_Color.IsEnabled = false;
                    _clockType_CustomAnalog_Center_Size.IsEnabled = false;
                    return;
                }
                var value = (ClockHandCompleteStyle)p.Value;
                _clockType_CustomAnalog_Center_Image.IsEnabled = (value == ClockHandCompleteStyle.Image);
                _clockType_CustomAnalog_Center_Color.IsEnabled = (value == ClockHandCompleteStyle.Color);
                // Size is computed after the other two flags so it reads their new values;
                // computing it first would use the previous state. For example, Color gives image
                // false, colour true and size true, while any value other than Image or Color
                // gives all three false.
                _clockType_CustomAnalog_Center_Size.IsEnabled = (_clockType_CustomAnalog_Center_Image.IsEnabled) || (_clockType_CustomAnalog_Center_Color.IsEnabled);
            };
            // Colour, image and size each take the matching flag from the center handler, plus the
            // custom analog flag.
            CreatePropertyWrapper(ClockZone.CustomClockCenterColorProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Center_Color.Dependency);
            CreatePropertyWrapper(ClockZone.CustomClockCenterImageProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Center_Image.Dependency);
            CreatePropertyWrapper(ClockZone.CustomClockCenterImageSizeProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_Center_Size.Dependency);


            //Hours and Minute Hand
            CreatePropertyWrapper(ClockZone.CustomHandStyleProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency).ValueChanged += (sender, e) =>
            {
                // The hour/minute style uses the ClockHandStyle enum, not ClockHandCompleteStyle,
                // so the unbox below needs a boxed ClockHandStyle.
                var p = sender as PropertyWrapper;
                if (p.Value == null)
                {
                    _clockType_CustomAnalog_HandMH_Color.IsEnabled = false;
                    _clockType_CustomAnalog_HandMH_Image.IsEnabled = false;
                    return;
                }
                var value = (ClockHandStyle)p.Value;
                _clockType_CustomAnalog_HandMH_Color.IsEnabled = (value == ClockHandStyle.Color);
                _clockType_CustomAnalog_HandMH_Image.IsEnabled = (value == ClockHandStyle.Image);
            };
            // Each array pairs the custom analog flag with either the colour flag or the image
            // flag. The same array instance goes to both the hour wrapper and the minute wrapper,
            // so both hands share identical gating. Passing an array where other calls pass
            // separate arguments works because the parameter accepts an array.
            var depHandMH_Color=new []{ _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_HandMH_Color.Dependency};
            var depHandMH_Image=new []{ _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_HandMH_Image.Dependency};
            CreatePropertyWrapper(ClockZone.HandHourColorProperty, PropertyGroup.CustomCenter, 
                depHandMH_Color);
            CreatePropertyWrapper(ClockZone.HandHourImageProperty, PropertyGroup.CustomCenter, 
                depHandMH_Image);
            // Hour length and pivot depend only on the custom analog flag, not on the hand-style
            // flags, so the hand style does not affect them.
            CreatePropertyWrapper(ClockZone.HandHourLengthProperty, PropertyGroup.CustomCenter, 
                _clockType_CustomAnalog.Dependency);
            CreatePropertyWrapper(ClockZone.HandHourPivotProperty, PropertyGroup.CustomCenter, 
                _clockType_CustomAnalog.Dependency);
            CreatePropertyWrapper(ClockZone.HandMinuteColorProperty, PropertyGroup.CustomCenter, depHandMH_Color);
            CreatePropertyWrapper(ClockZone.HandMinuteImageProperty, PropertyGroup.CustomCenter, depHandMH_Image);
            // Minute length and pivot follow the same rule as the hour: they depend only on the
            // custom analog flag.
            CreatePropertyWrapper(ClockZone.HandMinuteLengthProperty, PropertyGroup.CustomCenter, 
                _clockType_CustomAnalog.Dependency);
            CreatePropertyWrapper(ClockZone.HandMinutePivotProperty, PropertyGroup.CustomCenter, 
                _clockType_CustomAnalog.Dependency);


            //Second Hand
            CreatePropertyWrapper(ClockZone.CustomSecondHandShowProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency).ValueChanged += (sender, e) =>
            {
                // The second hand uses three flags. Null clears all three and returns before any
                // of them is recomputed.
                var p = sender as PropertyWrapper;
                if (p.Value == null)
                {
                    _clockType_CustomAnalog_HandS_Color.IsEnabled = false;
                    _clockType_CustomAnalog_HandS_Image.IsEnabled = false;
                    _clockType_CustomAnalog_HandS_LenghtAndPivot.IsEnabled =false;
                    return;
                }
                var value = (ClockHandCompleteStyle)p.Value;


                _clockType_CustomAnalog_HandS_Color.IsEnabled = (value == ClockHandCompleteStyle.Color);
                _clockType_CustomAnalog_HandS_Image.IsEnabled = (value == ClockHandCompleteStyle.Image);
                // Length and pivot are enabled for any value other than None. For example, Image
                // gives colour false, image true and length/pivot true, while None gives all three
                // false.
                _clockType_CustomAnalog_HandS_LenghtAndPivot.IsEnabled = (value != ClockHandCompleteStyle.None);
            };
            // Each of the four second-hand wrappers pairs the custom analog flag with one of the
            // flags the handler above sets. Length and pivot share one flag.
            CreatePropertyWrapper(ClockZone.HandSecondColorProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_HandS_Color.Dependency);
            CreatePropertyWrapper(ClockZone.HandSecondImageProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_HandS_Image.Dependency);
            CreatePropertyWrapper(ClockZone.HandSecondLengthProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_HandS_LenghtAndPivot.Dependency);
            CreatePropertyWrapper(ClockZone.HandSecondPivotProperty, PropertyGroup.CustomCenter, _clockType_CustomAnalog.Dependency, _clockType_CustomAnalog_HandS_LenghtAndPivot.Dependency);

        }

        /// <summary>
        /// Create <see cref="DirectoryZone"/> properties.
        /// </summary>
        void CreateDirectoryZoneProperties()
        {
            // Item text font, colour, alignment, background and selection brush go into the Item
            // group.
            CreatePropertyWrapper(DirectoryZone.FontFamilyProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.FontSizeProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.FontStyleProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.FontWeightProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.ForegroundProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.HorizontalAlignmentProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.VerticalAlignmentProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.ItemBackgroundProperty, PropertyGroup.Item);
            CreatePropertyWrapper(DirectoryZone.SelectedItemBrushProperty, PropertyGroup.Item);

            // The header settings mirror the item set one for one, using the Header-prefixed
            // properties and the Header group.
            CreatePropertyWrapper(DirectoryZone.HeaderFontFamilyProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderFontSizeProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderFontStyleProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderFontWeightProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderForegroundProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderHorizontalAlignmentProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderVerticalAlignmentProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.HeaderBackgroundProperty, PropertyGroup.Header);
            CreatePropertyWrapper(DirectoryZone.SelectedHeaderBrushProperty, PropertyGroup.Header);

            // Grouping, sorting and filter source go into the Data group.
            CreatePropertyWrapper(DirectoryZone.GroupByProperty, PropertyGroup.Data);
            CreatePropertyWrapper(DirectoryZone.SortByProperty, PropertyGroup.Data);
            CreatePropertyWrapper(DirectoryZone.FilterSourceProperty, PropertyGroup.Data);

            // The current area is registered in the Data group as well.
            CreatePropertyWrapper(DirectoryZone.CurrentAreaProperty, PropertyGroup.Data);

            // Header and item heights and margins, column count and item arrangement go into the
            // Size group.
            CreatePropertyWrapper(DirectoryZone.HeaderHeightProperty, PropertyGroup.Size);
            CreatePropertyWrapper(DirectoryZone.HeaderMarginProperty, PropertyGroup.Size);
            CreatePropertyWrapper(DirectoryZone.ItemHeightProperty, PropertyGroup.Size);
            CreatePropertyWrapper(DirectoryZone.ItemMarginProperty, PropertyGroup.Size);
            CreatePropertyWrapper(DirectoryZone.ColumnNumberProperty, PropertyGroup.Size);
            CreatePropertyWrapper(DirectoryZone.ItemArrangeProperty, PropertyGroup.Size);
        }


    }
}
