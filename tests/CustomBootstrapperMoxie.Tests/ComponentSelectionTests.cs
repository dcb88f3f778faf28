/*
 * Tests the component page's check tree by building a root Component over two groups, wrapping it
 * in a ComponentSelectionViewModel and setting IsChecked on its nodes. The first test shows a
 * group's state being worked out from its children, up to the root. The other two mark children
 * installed, upgraded or disabled before checking a group, and assert which children take the
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using CustomBootstrapperMoxie;
using Xunit;

/// <summary>
/// The component page's check tree: each node's tri-state check follows its children, and the two
/// groups pass a check down to their children by their own rules.
/// </summary>
public class ComponentSelectionTests
{
    /// <summary>
    /// Group names are read from the component assembly's resources by key, such as
    /// MoxieComponents.
    /// </summary>
    private static readonly ResourceManager Strings = new ResourceManager("CustomBootstrapperMoxie.Properties.Resources", typeof(Component).Assembly);

    private static Component Group(string nameResource, params string[] children)
    {
        var group = new Component { Name = Strings.GetString(nameResource) };
        foreach (string child in children)
            group.Children.Add(new Component { Name = child, Cost = 10 });
        return group;
    }

    /// <summary>The tree the components page builds: a root over the Moxie and data-suite groups.</summary>
    private static ComponentSelectionViewModel Tree()
    {
        var root = new Component();
        // Index 0 is the Moxie group with four children and index 1 the data suite with three; the
        // tests reach them by these positions.
        root.Children.Add(Group("MoxieComponents", "Studio", "Player", "DataServer", "LogServer"));
        root.Children.Add(Group("DataSuiteComponents", "DataPipeClient", "DataPipeServer", "IOLink"));
        return new ComponentSelectionViewModel(root);
    }

    [Fact]
    public void AGroupIsCheckedMixedOrClearAsItsChildrenAre()
    {
        ComponentSelectionViewModel root = Tree();
        ComponentSelectionViewModel moxie = root.Children[0];
        var changed = new List<string>();
        moxie.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        int clicks = 0;
        moxie.Children[0].TreeViewItemChecked += (s, e) => clicks++;

        // With one of four children ticked, the group turns mixed (null) and the root follows. The
        // group raises exactly one IsChecked change, and the child one TreeViewItemChecked event.
        moxie.Children[0].IsChecked = true;
        Assert.Null(moxie.IsChecked);
        Assert.Null(root.IsChecked);
        Assert.Equal(new[] { "IsChecked" }, changed);
        Assert.Equal(1, clicks);

        foreach (ComponentSelectionViewModel child in moxie.Children.Skip(1))
            child.IsChecked = true;
        Assert.True(moxie.IsChecked);
        Assert.Null(root.IsChecked);   // the data suite is still clear

        foreach (ComponentSelectionViewModel child in root.Children[1].Children)
            child.IsChecked = true;
        Assert.True(root.IsChecked);

        // Once these are cleared, the Moxie group is false while the data suite stays true, so the
        // root is mixed again.
        foreach (ComponentSelectionViewModel child in moxie.Children)
            child.IsChecked = false;
        Assert.False(moxie.IsChecked);
        Assert.Null(root.IsChecked);
    }

    [Fact]
    public void CheckingTheMoxieGroupLeavesInstalledUpgradedAndDisabledComponentsAlone()
    {
        ComponentSelectionViewModel moxie = Tree().Children[0];
        ComponentSelectionViewModel studio = moxie.Children[0], player = moxie.Children[1], dataServer = moxie.Children[2], logServer = moxie.Children[3];
        studio.IsInstalled = true;
        player.IsUpgrade = true;
        dataServer.IsEnabled = false;

        // LogServer is the only plain child, so it is the only one to take the check.
        moxie.IsChecked = true;

        Assert.True(moxie.IsChecked);
        Assert.True(logServer.IsChecked);
        Assert.True(logServer.IsPreviouslyChecked);   // a check passed down is remembered
        Assert.False(studio.IsChecked);
        Assert.False(player.IsChecked);
        Assert.False(dataServer.IsChecked);

        // A mixed state is not passed down.
        moxie.IsChecked = null;
        Assert.True(logServer.IsChecked);

        // An installed component keeps its state when ticked itself; its group is still worked out again.
        moxie.IsChecked = false;
        Assert.False(logServer.IsChecked);
        // Studio is installed, so its own tick is dropped and the group stays false. Ticking
        // LogServer afterwards makes the group mixed.
        studio.IsChecked = true;
        Assert.False(studio.IsChecked);
        Assert.False(moxie.IsChecked);
        logServer.IsChecked = true;
        Assert.Null(moxie.IsChecked);
    }

    [Fact]
    public void CheckingTheDataSuiteGroupSkipsOnlyInstalledComponents()
    {
        ComponentSelectionViewModel suite = Tree().Children[1];
        ComponentSelectionViewModel client = suite.Children[0], server = suite.Children[1], ioLink = suite.Children[2];
        client.IsInstalled = true;
        server.IsUpgrade = true;
        ioLink.IsEnabled = false;

        // Unlike the Moxie group, this group also checks its upgraded and disabled children,
        // skipping only the installed one.
        suite.IsChecked = true;

        Assert.False(client.IsChecked);
        Assert.True(server.IsChecked);
        Assert.True(ioLink.IsChecked);

        suite.IsChecked = false;
        Assert.False(server.IsChecked);
        Assert.False(ioLink.IsChecked);
    }
}
