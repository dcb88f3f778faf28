/*
 * Builds, once in the static constructor, a fixed sample data set and exposes it as a single
 * gallery zone template. Three day folders holding the same four values go under one root folder,
 * which becomes a TemplateDataSource. A DataTemplate over that source gets a root element factory
 * for an ExtDataSlate zone sized 100 by 100. Templates holds one ZoneTemplate pairing it with the
 * name "Weather" and an icon from a pack resource path.
 */
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Zones;
using System;
using System.Windows.Media.Imaging;

namespace Daltemex.Presentation.Design
{
    static class TemplateLoader
    {
        static readonly TemplateDataSource _WeatherDataSource;

        static TemplateLoader()
        {
            DataFolder rootFolder = new DataFolder("Weather Node");

            rootFolder.AddChild(CreateDay("Monday"));
            rootFolder.AddChild(CreateDay("Tuesday"));
            rootFolder.AddChild(CreateDay("Wednesday"));

            _WeatherDataSource = TemplateDataSource.Create(rootFolder);

            DataTemplate weatherTemplate = new DataTemplate(_WeatherDataSource);
            weatherTemplate.TemplateRoot = new ElementFactory(ZoneType.ExtDataSlate);
            weatherTemplate.TemplateRoot.SetValue(BaseZone.WidthProperty, 100);
            weatherTemplate.TemplateRoot.SetValue(BaseZone.HeightProperty, 100);

            Templates = new ZoneTemplate[]
                {
                    new ZoneTemplate(weatherTemplate, "Weather", new BitmapImage(new Uri("/Daltemex.Design.module;Component/images/Gallery/Filler Icon.png", UriKind.Relative)))
                };
        }

        /// <summary>
        /// Every day folder gets identical values, so the days differ only by name.
        /// </summary>
        private static DataFolder CreateDay(String dayName)
        {
            DataFolder day = new DataFolder(dayName);
            day.AddValue(new DataItem("Temparture", 15.0));
            day.AddValue(new DataItem("Wind Speed", 13.0));
            day.AddValue(new DataItem("Weather", "Windy"));
            day.AddValue(new DataItem("Precipitation", 0.5));
            return day;
        }

        public static readonly ZoneTemplate[] Templates;
    }
}
