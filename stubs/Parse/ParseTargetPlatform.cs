// Stand-in for Parse.ParseTargetPlatform: holds the platform the game hands to the back-end client.
namespace Parse
{
    public static class ParseTargetPlatform
    {
        public static IParseTargetPlatform CurrentPlatform { get; set; }
    }
}
