/*
 * Declares a controller routed at getimage that receives the shared control manager and a canvas
 * creation handler through its constructor and stores them. It defines no actions of its own.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;

namespace WebInterface
{
    [Route("getimage")]
    class ToolbarTokenPluginContext : Controller
    {
        private ControlManagerPluginContext controlManager;
        private CanvasCreationHandler canvasCreation;

        public ToolbarTokenPluginContext(ControlManagerPluginContext controlManager, CanvasCreationHandler canvasCreation)
        {
            this.controlManager = controlManager;
            this.canvasCreation = canvasCreation;
        }
    }
}
