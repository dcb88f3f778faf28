/*
 * Provides shared cursors and resource image loading for the map builder. The static constructor
 * runs once, before any member is first used, and builds each cursor from a byte-array resource
 * wrapped in a memory stream that is disposed right after. GetImageFromLocalResource builds a
 * relative pack URI into this assembly's resources and returns a BitmapImage for it.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.IO;
using System.Globalization;
using System.Reflection;


namespace Daltemex.MapBuilder
{
    static class MapBuilderImages
    {
        public static BitmapImage MapBuilder16;
        public static BitmapImage MapBuilder32;
        public static BitmapImage MapBuilder64;
        public static Cursor GreenCircleCursor;
        public static Cursor YellowCircleCursor;

        public static Cursor SelectPointsCursor;
        public static Cursor SelectLinesCursor;
        public static Cursor LinkPoints;
        public static Cursor LinkPointsAndLines;

        static MapBuilderImages()
        {
            using (MemoryStream myStream = new MemoryStream(Properties.Resources.GreenPoint))
            {
                GreenCircleCursor = new Cursor(myStream);
            }
            using (MemoryStream myStream = new MemoryStream(Properties.Resources.YellowPoint))
            {
                YellowCircleCursor = new Cursor(myStream);
            }

            using (MemoryStream myStream = new MemoryStream(Properties.Resources.LineSelect))
            {
                SelectLinesCursor = new Cursor(myStream);
            }

            using (MemoryStream myStream = new MemoryStream(Properties.Resources.PointSelector))
            {
                SelectPointsCursor = new Cursor(myStream);
            }

            using (MemoryStream myStream = new MemoryStream(Properties.Resources.LinkPoints))
            {
                LinkPoints = new Cursor(myStream);
            }
            using (MemoryStream myStream = new MemoryStream(Properties.Resources.LinkPAndLines))
            {
                LinkPointsAndLines = new Cursor(myStream);
            }
        }

        public static BitmapImage GetImageFromLocalResource(string imgpath)
        {
            // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so the
            // first comma-separated part is the simple assembly name.
            string[] assyName = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (assyName.Length != 0)
            {

                // For an assembly named Foo and imgpath "Images/a.png" this gives
                // "/Foo;Component/Images/a.png", a relative pack URI that resolves to a resource
                // compiled into that assembly.
                Uri path = new Uri(string.Format(CultureInfo.InvariantCulture, "/{0};Component/{1}", assyName[0], imgpath), UriKind.Relative);
                return new BitmapImage(path);
            }
            return null;
        }
    }
}
