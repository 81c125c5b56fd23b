/*
 * Starts the add-in in a WordHost loader from a clean per-user registry key. It checks that every
 * ribbon callback named in the add-in's UI XML exists on Connect, and that with no profile chosen
 * the tab's controls report their empty defaults.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using WordHost.Model;
using WordHost.Shell;
using Xunit;

[Collection("Word add-in")]
public class StartTests : IDisposable
{
    /// <summary>
    /// RegistryRoot without the hive name before its first backslash, so the key can be opened
    /// under Registry.CurrentUser.
    /// </summary>
    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);

    /// <summary>
    /// Clearing before each test as well as after guards against keys left by an earlier run. The
    /// false argument makes a missing key no error.
    /// </summary>
    public StartTests() { Dispose(); }

    public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false); }

    /// <summary>
    /// Finds the one ribbon element with this id, reads the method name from the given callback
    /// attribute and calls it as Word would. No match, or more than one, throws.
    /// </summary>
    private static object Read(AddInLoader loader, string id, string callback)
    {
        XElement element = loader.CustomUI.Descendants().Single(e => (string)e.Attribute("id") == id);
        bool cancelDefault = false;
        return loader.InvokeControl((string)element.Attribute(callback), loader.Control(element), false, ref cancelDefault);
    }

    [Fact]
    public void WordStartsTheAddInAndItsTabShowsNoProfileWithoutError()
    {
        var loader = new AddInLoader(new WordApplication());
        loader.Start(typeof(Connect).Assembly.Location);

        var callbacks = loader.CustomUI.DescendantsAndSelf().Attributes().Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on") || a.Name.LocalName == "loadImage");
        // GetMethod finds only public methods, so each get, on or loadImage callback must be
        // public on Connect.
        Assert.All(callbacks, a => Assert.NotNull(typeof(Connect).GetMethod(a.Value)));
        Assert.Equal("PensionGold", Read(loader, "seltetecTab", "getLabel"));
        Assert.Equal("<select profile>", Read(loader, "profileMenu", "getLabel"));
        Assert.Equal("", Read(loader, "connectionStatusButton", "getLabel"));
        Assert.Equal(false, Read(loader, "connectionErrorButton", "getVisible"));
        Assert.Equal(false, Read(loader, "closeTemplateButton", "getEnabled"));
        loader.Shutdown();
    }
}
