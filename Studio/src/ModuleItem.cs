/*
 * ModuleItem is a plain data object for one tile: display text, an image, and either a routed
 * command, a simplified-UI command id or a module name. Each parameterized constructor sets
 * ButtonVisibility once. A tile with a null or empty module is always visible; any other tile is
 * visible only when the current profile lists that module. The value is not recalculated if the
 * profile changes later.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Studio.SimplifiedUi;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Studio
{
    public class ModuleItem
    {
        public Visibility ButtonVisibility { get; set; }
        public RoutedUICommand Command { get; set; }
        public SimplifiedUiCommands.CommandId CommandId { get; set; }
        public ImageSource Image { get; set; }
        /// <summary>
        /// This holds the resource path only when a string-path constructor was used; the
        /// constructors that take an ImageSource leave it null.
        /// </summary>
        public string ImageSource { get; set; }
        public string Information { get; set; }
        public string Module { get; set; }
        public string Name { get; set; }
        public string PreviewSource { get; set; }

        public ModuleItem()
        {
        }

        public ModuleItem(string name, string information, string imageSource, string module)
        {
            Name = name;
            Information = information;
            ImageSource = imageSource;
            // Path-based constructors resolve the image immediately, so each construction performs
            // one resource lookup.
            Image = ImageDpiHelper.GetImageResourse(imageSource);
            Module = module;
            ButtonVisibility = string.IsNullOrEmpty(module) ? Visibility.Visible : ModuleVisibility(module);
        }

        public ModuleItem(string name, string information, string imageSource, RoutedUICommand command, string module)
        {
            Name = name;
            Information = information;
            ImageSource = imageSource;
            Image = ImageDpiHelper.GetImageResourse(imageSource);
            Command = command;
            Module = module;
            ButtonVisibility = string.IsNullOrEmpty(module) ? Visibility.Visible : ModuleVisibility(module);
        }

        public ModuleItem(string name, string information, ImageSource image, RoutedUICommand command, string module)
        {
            Name = name;
            Information = information;
            Image = image;
            Command = command;
            Module = module;
            ButtonVisibility = string.IsNullOrEmpty(module) ? Visibility.Visible : ModuleVisibility(module);
        }

        public ModuleItem(string name, string information, ImageSource image, 
            SimplifiedUiCommands.CommandId commandId, string module)
        {
            Name = name;
            Information = information;
            Image = image;
            CommandId = commandId;
            Module = module;
            ButtonVisibility = string.IsNullOrEmpty(module) ? Visibility.Visible : ModuleVisibility(module);
        }

        /// <summary>
        /// This is a linear scan of Profile.Current.ModuleProperties comparing names ordinally and
        /// ignoring case, so a profile entry "SYNC" matches the module "Sync". Null entries are
        /// skipped. It returns Collapsed when there is no profile, no module list or no match.
        /// </summary>
        public static Visibility ModuleVisibility(string moduleName)
        {
            if (Profile.Current != null && Profile.Current.ModuleProperties != null)
            {
                foreach (ModuleProperties moduleProperty in Profile.Current.ModuleProperties)
                {
                    if (moduleProperty != null && string.Compare(moduleProperty.Name,  moduleName, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Collapsed;
        }
    }
}
