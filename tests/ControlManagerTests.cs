using System;
using System.Net;
using CoreLib;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Settings;
using Seldevel.Settings.Server;
using WebInterface;
using Xunit;

public class ControlManagerTests
{
    readonly ServerConnection connection = new ServerConnection(
        new WindowHelper { new QueueScope { Name = "target", EditComponent = 100 } },
        new WindowHelper { new TextColumn { Name = "summary", EditComponent = 100 } });

    readonly ControlManagerPluginContext manager;

    public ControlManagerTests()
    {
        // As WebServerProcess.Start registers them for the container.
        manager = new ControlManagerPluginContext(connection, new SettingStorage(new WebServerSettings()), new ErrorReporter(e => { }));
    }

    [Fact]
    public void ConstructionWidensEveryColumnOnce()
    {
        Assert.Equal(140f, Assert.Single(manager.TargetColDefs).EditComponent, 3);
        Assert.Equal(140f, Assert.Single(manager.SummaryColDefs).EditComponent, 3);
    }

    [Fact]
    public void SettingsChangeGivesEachViewItsConfigurationOrTheDefaults()
    {
        PartitionEditor server = connection.PingServer;
        string traceID = server.CreateNewTrace("host", IPAddress.Loopback, "host", "c1", TimeSpan.Zero, null, true);
        // As resettrace caches a view it made.
        DialogSet target = new DialogSet(manager.Server, connection.LicenseService, DisplaySettings.GetDefaults(),
            GeneralSettings.GetDefaults(), manager.TargetColDefs.EditComponent(), new DialogToken((action, delay) => action()));
        target.EnableMenuItem(server.GetCollectorByID(traceID), true);
        manager.targets.Add(target.CollectorID, target);
        DeploymentEventArgs summary = manager.GetSummary("e" + server.CreateNewSummary("summary").UniqueID);
        DisplaySettings before = summary.nextName;

        server.SetConfigurations(new TraceConfiguration("c0", "other"), new TraceConfiguration("c1", "one"));

        Assert.Equal("c1", target.nextName.Configuration.ID);
        Assert.Null(summary.nextName.Configuration);
        Assert.NotSame(before, summary.nextName);
    }

    [Fact]
    public void SummaryListUpdateDropsOnlyTheViewsOfDeletedSummaries()
    {
        ISummary kept = connection.PingServer.CreateNewSummary("kept");
        ISummary deleted = connection.PingServer.CreateNewSummary("deleted");
        manager.GetSummary("e" + kept.UniqueID);
        manager.GetSummary("e" + deleted.UniqueID);

        connection.PingServer.DeleteSummary(deleted.UniqueID);

        Assert.Equal(new[] { kept.UniqueID }, manager.summaries.Keys);
    }

    [Fact]
    public void GetSummaryCachesTheViewOfAListedSummaryOnly()
    {
        ISummary listed = connection.PingServer.CreateNewSummary("listed");

        DeploymentEventArgs view = manager.GetSummary("e" + listed.UniqueID);

        Assert.Equal("listed", view.Name);
        Assert.Same(view, manager.GetSummary("e" + listed.UniqueID));
        Assert.Null(manager.GetSummary("eunlisted"));
    }
}
