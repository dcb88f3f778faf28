/*
 * Gives the base converter the enum type and this project's resources, so enum values display as
 * localized text.
 */
using Daltemex.Permission.Manager.Properties;
using System;
using System.Resources;
using System.Windows;

namespace Daltemex.Permission.Manager
{
    public class LocalizedEnumConverter : Infralution.Localization.Wpf.ResourceEnumConverter
	{
		public LocalizedEnumConverter(Type type) : base(type, Resources.ResourceManager) { }
    }
}
