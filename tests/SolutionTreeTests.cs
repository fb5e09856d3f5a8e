using System;
using System.Linq;
using System.Threading.Tasks;
using CoreLib;
using Seldevel.Controller;
using Seldevel.Settings;
using Seldevel.Settings.Server;
using WebInterface;
using Xunit;

public class SolutionTreeTests
{
    readonly ServerConnection connection = new ServerConnection(new WindowHelper(), new WindowHelper());
    readonly ControlManagerPluginContext manager;
    readonly SolutionTreePluginContext controller;

    public SolutionTreeTests()
    {
        // As the container joins them for a request.
        manager = new ControlManagerPluginContext(connection, new SettingStorage(new WebServerSettings()), new ErrorReporter(e => { }));
        controller = new SolutionTreePluginContext(manager, new PageLayoutPluginContext(manager));
    }

    [Fact]
    public async Task NewTargetWithAgentTracesAtTheGivenIntervalElseTheDefault()
    {
        // A default distinct from 2.5 seconds shows which interval each collector got.
        connection.PingServer.DefaultTraceInterval = TimeSpan.FromSeconds(3);

        // The response's JSON keys are hidden strings, so the request stops after the view is cached.
        await Assert.ThrowsAsync<TypeInitializationException>(() => controller.NewTargetWithAgent("c1", 2.5, "127.0.0.1", 7));
        // A null interval should fall back to the default set above.
        await Assert.ThrowsAsync<TypeInitializationException>(() => controller.NewTargetWithAgent("c1", null, "127.0.0.1", 7));

        // Both collectors stay registered although each call throws; sorting keeps the check
        // independent of the order targets are stored in.
        Assert.Equal(new[] { TimeSpan.FromSeconds(2.5), TimeSpan.FromSeconds(3) },
            manager.targets.Values.Select(q => connection.PingServer.GetCollectorByID(q.CollectorID).Interval).OrderBy(q => q));
    }
}
