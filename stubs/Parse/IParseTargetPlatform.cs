// Stand-in for Parse.IParseTargetPlatform: what the back-end client asks of the platform it runs
// on (app names and versions, storage paths, the exit event).
using System;

namespace Parse
{
    public interface IParseTargetPlatform
    {
        event Action ProcessExit;

        string BuildVersion { get; }

        string DisplayVersion { get; }

        string Identifier { get; }

        string Name { get; }

        string CompanyName { get; }

        string BasePath { get; }

        string GetRelativeStorageFallbackPath(bool isFallback, string identifier);
    }
}
