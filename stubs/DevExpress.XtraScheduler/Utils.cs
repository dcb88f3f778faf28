// Stand-in for the DevExpress utilities that part 058 calls (DevExpress.Utils and its Controls, Drawing
// and Menu namespaces, DevExpress.LookAndFeel, DevExpress.Skins, DevExpress.UserSkins): appearances,
// formats, image collections, menu items, look-and-feel settings and the painter that draws a day cell's
// background. Written from that caller.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public enum FormatType
    {
        None,
        Numeric,
        DateTime
    }

    public enum WordWrap
    {
        Default,
        NoWrap
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }

        public string FormatString { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }

        public bool UseForeColor { get; set; }

        public bool UseFont { get; set; }

        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        /// <summary>Text centred both ways, cut with an ellipsis where it does not fit.</summary>
        public static readonly TextOptions DefaultOptionsCenteredWithEllipsis = new TextOptions { Centered = true, Ellipsis = true };

        private bool Centered;
        private bool Ellipsis;

        public WordWrap WordWrap { get; set; }

        /// <summary>The string format for <paramref name="options"/>, with this object's word wrapping.</summary>
        public StringFormat GetStringFormat(TextOptions options)
        {
            StringFormat format = new StringFormat();
            if (options.Centered)
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
            }
            if (options.Ellipsis)
                format.Trimming = StringTrimming.EllipsisCharacter;
            if (WordWrap == WordWrap.NoWrap)
                format.FormatFlags |= StringFormatFlags.NoWrap;
            return format;
        }
    }

    public class AppearanceObject
    {
        public AppearanceObject()
        {
            Options = new AppearanceOptions();
            TextOptions = new TextOptions();
            ForeColor = SystemColors.ControlText;
            Font = Control.DefaultFont;
        }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public Font Font { get; set; }

        public AppearanceOptions Options { get; private set; }

        public TextOptions TextOptions { get; private set; }

        public void DrawString(GraphicsCache cache, string text, Rectangle bounds, StringFormat format)
        {
            using (Brush brush = new SolidBrush(ForeColor))
                cache.Graphics.DrawString(text, Font, brush, bounds, format);
        }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    public class SuperToolTip
    {
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; private set; }
    }

    /// <summary>Images of one size, used by index.</summary>
    public class ImageCollection
    {
        public ImageCollection()
        {
            Images = new List<Image>();
            ImageSize = new Size(16, 16);
        }

        public List<Image> Images { get; private set; }

        public Size ImageSize { get; set; }
    }
}

namespace DevExpress.Utils.Controls
{
    public static class ImageHelper
    {
        /// <summary>Cuts a strip image, embedded in <paramref name="assembly"/> under <paramref name="name"/>, into
        /// images of <paramref name="size"/>; an empty collection when the resource is missing.</summary>
        public static ImageCollection CreateImageCollectionFromResources(string name, Assembly assembly, Size size)
        {
            ImageCollection images = new ImageCollection { ImageSize = size };
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                    return images;
                using (Bitmap strip = new Bitmap(stream))
                {
                    for (int x = 0; x + size.Width <= strip.Width; x += size.Width)
                        images.Images.Add(strip.Clone(new Rectangle(x, 0, size.Width, Math.Min(size.Height, strip.Height)), strip.PixelFormat));
                }
            }
            return images;
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>A graphics surface with the objects drawn on it.</summary>
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }

    /// <summary>What a painter draws: its bounds and colours.</summary>
    public class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }

        public Color BackColor { get; set; }
    }

    public class ObjectPainter
    {
        public virtual void DrawObject(GraphicsCache cache, ObjectInfoArgs info)
        {
            using (Brush brush = new SolidBrush(info.BackColor))
                cache.Graphics.FillRectangle(brush, info.Bounds);
        }

        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs info)
        {
            if (cache != null && painter != null && info != null)
                painter.DrawObject(cache, info);
        }
    }
}

namespace DevExpress.Skins
{
    /// <summary>
    /// In this stub the skin painter has no skin of its own: it inherits the base fill of the
    /// info's BackColor over its bounds. DevExpress instead draws a skin element from the active
    /// skin's images.
    /// </summary>
    public class SkinElementPainter : ObjectPainter
    {
        public static readonly SkinElementPainter Default = new SkinElementPainter();
    }
}

namespace DevExpress.UserSkins
{
    /// <summary>The Office skins: registered by name; the stand-in draws no skins.</summary>
    public static class OfficeSkins
    {
        internal static bool Registered { get; private set; }

        public static void Register()
        {
            // Only an internal flag is set here. DevExpress instead adds the Office skins to its
            // skin manager, so they can then be chosen by name.
            Registered = true;
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle
    {
        Flat,
        UltraFlat
    }

    /// <summary>How a control looks; one without its own settings follows its parent's.</summary>
    public class UserLookAndFeel
    {
        public UserLookAndFeel()
        {
            UseDefaultLookAndFeel = true;
        }

        public string SkinName { get; set; }

        public LookAndFeelStyle Style { get; set; }

        public bool UseDefaultLookAndFeel { get; set; }

        public bool UseWindowsXPTheme { get; set; }

        public UserLookAndFeel ParentLookAndFeel { get; set; }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem()
        {
            Enabled = true;
            Visible = true;
        }

        public DXMenuItem(string caption)
            : this()
        {
            Caption = caption;
        }

        public DXMenuItem(string caption, EventHandler click)
            : this(caption)
        {
            if (click != null)
                Click += click;
        }

        public DXMenuItem(string caption, EventHandler click, Image image)
            : this(caption, click)
        {
            Image = image;
        }

        public event EventHandler Click;

        public string Caption { get; set; }

        public Image Image { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        /// <summary>Whether a separator goes before the item.</summary>
        public bool BeginGroup { get; set; }

        public object Tag { get; set; }

        public virtual void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem(string caption, bool check, Image image, EventHandler checkedChanged)
            : base(caption, null, image)
        {
            Checked = check;
            if (checkedChanged != null)
                CheckedChanged += checkedChanged;
        }

        public event EventHandler CheckedChanged;

        public bool Checked { get; set; }

        /// <summary>Clicking the item turns its check over.</summary>
        public override void OnClick()
        {
            Checked = !Checked;
            if (CheckedChanged != null)
                CheckedChanged(this, EventArgs.Empty);
            base.OnClick();
        }
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem()
        {
            Items = new Collection<DXMenuItem>();
        }

        public DXSubMenuItem(string caption)
            : this()
        {
            Caption = caption;
        }

        public event EventHandler CloseUp;

        public Collection<DXMenuItem> Items { get; private set; }

        public void RaiseCloseUp()
        {
            if (CloseUp != null)
                CloseUp(this, EventArgs.Empty);
        }

        /// <summary>The items as a Windows Forms menu; clicking one runs it.</summary>
        public ContextMenuStrip CreateContextMenuStrip()
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            AddItems(strip.Items, this);
            strip.Closed += (s, e) => RaiseCloseUp();
            return strip;
        }

        private static void AddItems(ToolStripItemCollection target, DXSubMenuItem menu)
        {
            foreach (DXMenuItem item in menu.Items)
            {
                if (!item.Visible)
                    continue;
                if (item.BeginGroup && target.Count > 0)
                    target.Add(new ToolStripSeparator());
                ToolStripMenuItem entry = new ToolStripMenuItem(item.Caption, item.Image) { Enabled = item.Enabled };
                DXMenuCheckItem check = item as DXMenuCheckItem;
                if (check != null)
                    entry.Checked = check.Checked;
                DXSubMenuItem sub = item as DXSubMenuItem;
                if (sub != null)
                    AddItems(entry.DropDownItems, sub);
                else
                {
                    DXMenuItem clicked = item;
                    entry.Click += (s, e) => clicked.OnClick();
                }
                target.Add(entry);
            }
        }
    }
}
