using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

using Infralution.Localization.Wpf;

/// <summary>
/// The Daltemex.PlayerView.Common namespace contains all the common routines specific to the PlayerView module.
/// Those functions may be viewed as utility classes shared with the player list and player task list windows.
/// The namespace also contains the definition of core data types that are specific to Player, e.g. Player Column,
/// class PlayerInfo which extends meta data to include a reference to the thumbnail of a player list item etc.
/// </summary>
namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Provides a localized resource reference for properties and values associated with the application
    /// display columns property which is user configurable.
    /// </summary>
    public class LocalizedPlayerViewCommonEnumConverter : ResourceEnumConverter, IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedPlayerViewCommonEnumConverter"/> class.
        /// </summary>
        /// <param name="type">The type of the enum to convert from or to.</param>
        public LocalizedPlayerViewCommonEnumConverter(Type type)
            : base(type, PlayerViewResources.ResourceManager)
        {
        }

        /// <summary>
        /// Converts according to the <see cref="IValueConverter"/> interface.
        /// </summary>
        /// <param name="value">The object to convert to its string representation.</param>
        /// <param name="targetType">The type to be returned.</param>
        /// <param name="parameter">Converter Parameter of type enum.</param>
        /// <param name="culture">The culture for the conversion.</param>
        /// <returns>
        /// The string representation of the type.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter context is passed as null, so the base ResourceEnumConverter resolves
            // text from the enum type and the culture WPF supplies; the converter parameter is
            // ignored.
            return ConvertTo(null, culture, value, targetType);
        }

        /// <summary>
        /// Generalizes the converting an enum to its string representation using the type of the parameter.
        /// A thread safe static.
        /// </summary>
        /// <typeparam name="T">Generalized type.</typeparam>
        /// <param name="value">Value converted to its string representation.</param>
        /// <returns>A type converted point.</returns>
        public static string ToString<T>(T value)
        {
            // The converter is looked up from the static type T, not the runtime type of value, so
            // a boxed enum passed as object gets the default object converter rather than the
            // enum's localized one.
            System.ComponentModel.TypeConverter byteConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            return byteConverter.ConvertToString(value);
        }

        /// <summary>
        /// Converts back according to the <see cref="IValueConverter"/> interface.
        /// </summary>
        /// <param name="value">The object to convert to its string representation.</param>
        /// <param name="targetType">The type to be returned.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture for the conversion.</param>
        /// <returns>The value converted from its string representation.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack ignores targetType and relies on the enum type given to the constructor,
            // so one instance only round-trips values of that single enum.
            return ConvertFrom(null, culture, value);
        }
    }
}
