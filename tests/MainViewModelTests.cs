/*
 * Tests run the view model's LoadData against a local python process that serves a page each test
 * writes to a temp file, reached through the http_proxy variable. StatusServer is an xUnit class
 * fixture, started once and shared by every test in MainViewModelTests, so all tests share one
 * page file and one proxy setting. Each test writes its page, builds a fresh MainViewModel, loads
 * it, then checks zone grouping, the population, zone and language mappings, and the single
 * entries given for a maintenance page, an HTTP error and no connection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using WP7_SwtorServerStatus;
using Xunit;

/// <summary>
/// Starts the status page's stand-in once on a free port and points http_proxy at it, so that the
/// view model's fixed URL reaches it.
/// </summary>
public class StatusServer : IDisposable
{
    /// <summary>
    /// The path is handed to the script as its first argument; tests overwrite this file to change
    /// what the next load sees.
    /// </summary>
    public readonly string PagePath = Path.GetTempFileName();
    private readonly Process server;

    public StatusServer()
    {
        this.server = Process.Start(new ProcessStartInfo("python3")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "status_server.py"), this.PagePath, "0" },
            RedirectStandardOutput = true
        });
        // ReadLine blocks until the process prints its first line, which is taken as the port, so
        // no test runs before the server has reported it.
        string port = this.server.StandardOutput.ReadLine();
        // Set for the whole process, before any test creates a view model.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        // The process is stopped before its page file is removed.
        this.server.Kill();
        File.Delete(this.PagePath);
    }
}

public class MainViewModelTests : IClassFixture<StatusServer>
{
    private readonly StatusServer server;

    public MainViewModelTests(StatusServer server)
    {
        this.server = server;
        // xUnit builds a new instance for each test, so this resets the network type that
        // NotConnectedGivesOneNotConnectedZone sets to None.
        NetworkInterface.NetworkInterfaceType = NetworkInterfaceType.Ethernet;
    }

    private static string Server(string name, string population, string zone, string language)
    {
        return String.Format("<div class=\"serverBody row\" data-status=\"UP\" data-name=\"{0}\" data-population=\"{1}\" data-type=\"PvE\" data-language=\"{2}\" data-zone=\"{3}\"></div>",
            name, population, language, zone);
    }

    private async Task<MainViewModel> Load(params string[] lines)
    {
        // Lines are joined with CRLF, so each server div sits on its own line.
        File.WriteAllText(this.server.PagePath, String.Join("\r\n", lines));
        MainViewModel viewModel = new MainViewModel();
        await viewModel.LoadData();
        return viewModel;
    }

    [Fact]
    public async Task GroupsServersByZoneInPageOrder()
    {
        MainViewModel viewModel = await Load("<html><body>",
            Server("Alpha", "1", "west", "german"), Server("Beta", "3", "europe", "french"), Server("Gamma", "5", "WEST", "german"),
            "</body></html>");

        Assert.True(viewModel.IsDataLoaded);
        // "west" and "WEST" both map to "u.s. west" and merge into one zone, placed first because
        // Alpha comes first in the page.
        Assert.Equal(new[] { "u.s. west", "europe" }, viewModel.Zones.Select(zone => zone.LineOne));
        Assert.Equal(new[] { "alpha", "gamma" }, viewModel.ZoneItems["u.s. west"].Select(item => item.LineOne));
        Assert.Equal(new[] { "up - light", "up - full" }, viewModel.ZoneItems["u.s. west"].Select(item => item.LineTwo));
        Assert.Equal("beta", Assert.Single(viewModel.ZoneItems["europe"]).LineOne);
        Assert.StartsWith("name : beta\r\nstatus : up\r\npopulation : heavy\r\nlocation : europe\r\nlanguage : french\r\nlast update: ",
            viewModel.ZoneItems["europe"][0].LineThree);
    }

    [Fact]
    public async Task ParsesPopulationZoneAndLanguage()
    {
        MainViewModel viewModel = await Load(
            Server("a", "1", "west", "german"), Server("b", "2", "east", "german"), Server("c", "3", "", "german"),
            Server("d", "4", "west", "german"), Server("e", "5", "west", "german"), Server("f", "99", "west", "german"),
            Server("g", "7", "west", "german"), Server("h", "Many", "west", ""),
            "<div class=\"serverBody\">", "data-name=\"not a server\"");

        MainViewModel.ServerStatus[] servers = viewModel.ServerStatusCollection;
        // Populations 1 to 5 give light to full, 99 gives offline, 7 gives "unknown: 7" and "Many"
        // gives "couldn't parse: many"; the trailing div with no data attributes adds no ninth
        // server.
        Assert.Equal(new[] { "light", "standard", "heavy", "very heavy", "full", "offline", "unknown: 7", "couldn't parse: many" },
            servers.Select(server => server.Population));
        Assert.Equal("Many", servers[7].PopulationValue);
        Assert.Equal(new[] { "u.s. west", "u.s. east", "europe" }, servers.Take(3).Select(server => server.Location));
        Assert.Equal("german", servers[6].Language);
        // Server h has an empty data-language, which becomes english.
        Assert.Equal("english", servers[7].Language);
        Assert.Equal("pve", servers[0].Type);
    }

    [Fact]
    public async Task SiteUnavailablePageGivesOneOfflineEntry()
    {
        MainViewModel viewModel = await Load("<html><head><title>Site Unavailable</title></head></html>");

        MainViewModel.ServerStatus offline = Assert.Single(viewModel.ServerStatusCollection);
        Assert.Equal("offline for maintenance", offline.Status);
        Assert.Equal("", Assert.Single(viewModel.Zones).LineOne);
        Assert.True(viewModel.IsDataLoaded);
    }

    [Fact]
    public async Task HttpErrorGivesOneEntryWithTheMessage()
    {
        // With the page file gone the server answers 404; later tests write the file again before
        // loading.
        File.Delete(this.server.PagePath);
        MainViewModel viewModel = new MainViewModel();
        await viewModel.LoadData();

        ItemViewModel entry = Assert.Single(viewModel.ZoneItems[""]);
        Assert.Equal("swtor.com", entry.LineOne);
        Assert.Equal("The remote server returned an error: (404) Not Found. - ", entry.LineTwo);
    }

    [Fact]
    public async Task NotConnectedGivesOneNotConnectedZone()
    {
        NetworkInterface.NetworkInterfaceType = NetworkInterfaceType.None;
        MainViewModel viewModel = await Load(Server("a", "1", "west", ""));

        Assert.Equal("not connected", Assert.Single(viewModel.Zones).LineOne);
        Assert.Equal("you are not connected - ", Assert.Single(viewModel.ZoneItems["not connected"]).LineTwo);
    }
}
