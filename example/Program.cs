// Does the host's part: starts the driver's proxy, points it at a folder of version files
// (<folder>/android/DriverVersion_local.txt and DriverVersion_server.txt), lists what needs updating
// and marks each file updated.
using System;
using System.Collections.Generic;
using UnityEngine;
using Zero.Plugins.UpdateSys;
using Zero.Plugins.Utils;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <folder>");
    return 1;
}
BaseNativeProxy.Init(new GameObject("Driver"));
FileUtils.resRoot = args[0];
DriverVersionMgr.Instance.Init();
DriverVersionMgr.Instance.CollectNeedToUpdateFiles(out List<DriverVersionEntry> list, out int byteSizeTotal);
foreach (DriverVersionEntry entry in list)
{
    Console.WriteLine("{0} {1} ({2} bytes)", entry.filePath, entry.version, entry.byteSize);
}
Console.WriteLine("{0} files, {1} bytes to update", list.Count, byteSizeTotal);
foreach (DriverVersionEntry entry in list)
{
    DriverVersionMgr.Instance.MarkUpdated(entry.filePath);
}
return 0;
