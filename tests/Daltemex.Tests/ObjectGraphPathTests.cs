/*
 * Tests that TryGetObjectAtPath returns false and a null target when a dotted path passes through
 * a null property: Child is unset, so "Child.Name" cannot be followed.
 */
using Daltemex.Reflection;
using Xunit;

namespace Daltemex.Tests
{
    public class ObjectGraphPathTests
    {
        public class Node
        {
            public Node Child { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void A_path_through_an_empty_property_is_not_found()
        {
            object target;
            Assert.False(ObjectGraphPath.TryGetObjectAtPath(new Node(), "Child.Name", out target));
            Assert.Null(target);
        }
    }
}
