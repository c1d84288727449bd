/*
 * Maps a scene name to a command-line segment: "GBC_Intro" gets the loaded asset named
 * "CommandLine_NewGame", and every other scene gets null.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class CommandLineTextDataUtil : ScriptableObjectLoader<CommandLineTextSegment>
    {
        public static CommandLineTextSegment GetDataForScene(string scene)
        {
            if (scene == "GBC_Intro")
                return AllData.Find(x => x.name == "CommandLine_NewGame");
            return null;
        }
    }
}
