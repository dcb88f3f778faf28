/*
 * Holds one news entry's title, description, link and publish date as plain settable properties.
 */
using System;

namespace Daltemex.Studio.RSS
{

    internal class NewsItem
    {

        public string Title { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public DateTime PublishDate { get; set; }

        public NewsItem()
        {
            
        }
    }
}
