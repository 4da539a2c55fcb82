// The host's part, done by the stand-in host: load the loyalty plug-in the way the host does, behind
// its licence check. There is no licence here, so the answer is the refusal, which this prints.
using System;
using System.IO;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.StandIn;

internal static class Program
{
    private static int Main()
    {
        var host = new StandInHost(Path.Combine(Path.GetTempPath(), "tallavan-example-host"));
        try
        {
            host.LoadPlugin(typeof(Resto.Front.Api.DalneNix.TallavanLoyalty));
            Console.WriteLine("Loaded Resto.Front.Api.DalneNix.TallavanLoyalty.");
        }
        catch (LicenseRestrictionException refusal)
        {
            Console.WriteLine("Not loaded: " + refusal.Message);
        }
        return 0;
    }
}
