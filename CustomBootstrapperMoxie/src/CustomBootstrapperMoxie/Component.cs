/*
 * Plain data node for the component tree: names, a cost, and a Children list that is created once,
 * is never null and starts empty.
 */
using System.Collections.Generic;

namespace CustomBootstrapperMoxie
{
    public class Component
    {
        private readonly IList<Component> _children = new List<Component>();
        public IList<Component> Children
        {
            get
            {
                return _children;
            }
        }

        public double Cost { get; set; }

        public string DisplayName { get; set; }

        public string FolderName { get; set; }

        public string Name { get; set; }
    }
}
