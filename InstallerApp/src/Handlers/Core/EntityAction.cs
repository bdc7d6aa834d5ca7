/*
 * Defines two kinds of entity change, updated or deleted, pinned to the integers 0 and 1.
 */
using System.Net.Http;
using InstallerApp;
using InstallerApp.Helpers.DbHelpers;
using BrateVik.Core.Data;
using BrateVik.Core.Extensions;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using Newtonsoft.Json;

namespace InstallerApp.Handlers.Core;

public enum EntityAction
{
    Updated = 0,
    Deleted = 1
}
