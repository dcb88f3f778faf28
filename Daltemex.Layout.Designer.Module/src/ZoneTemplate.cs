using Daltemex.Presentation.Data;
using System;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
    /// <summary>Encapsulates information for representing a <see cref="DataTemplate"/> object within a template gallery.</summary>
    internal class ZoneTemplate
    {
        /// <summary>Gets or sets a <see cref="String"/> that contains the name of this template.</summary>
        public String Name { get; set; }

        /// <summary>Gets or sets an <see cref="ImageSource"/> that contains an image representative of this template.</summary>
        public ImageSource Image { get; set; }

        /// <summary>Gets or sets a <see cref="DataTemplate"/> object that contains the information for this template.</summary>
        public DataTemplate Template { get; set; }

        /// <summary>Initializes a new instance of the <see cref="ZoneTemplate"/> class.</summary>
        public ZoneTemplate() { }

        /// <summary>Initializes a new instance of the <see cref="ZoneTemplate"/> class.</summary>
        /// <param name="template">The <see cref="DataTemplate"/> for this instance of <see cref="ZoneTemplate"/>.</param>
        public ZoneTemplate(DataTemplate template) : this(template, String.Empty) { }

        /// <summary>Initializes a new instance of the <see cref="ZoneTemplate"/> class.</summary>
        /// <param name="template">The <see cref="DataTemplate"/> for this instance of <see cref="ZoneTemplate"/>.</param>
        /// <param name="name">The name of the template.</param>
        public ZoneTemplate(DataTemplate template, String name) : this(template, name, null) { }

        /// <summary>Initializes a new instance of the <see cref="ZoneTemplate"/> class.</summary>
        /// <param name="template">The <see cref="DataTemplate"/> for this instance of <see cref="ZoneTemplate"/>.</param>
        /// <param name="name">The name of the template.</param>
        /// <param name="image">The image associated with the name.</param>
        public ZoneTemplate(DataTemplate template, String name, ImageSource image)
        {
            this.Template = template;
            this.Name = name;
            this.Image = image;
        }
    }
}
