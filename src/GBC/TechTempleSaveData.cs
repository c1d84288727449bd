/*
 * Tech temple save data with no fields beyond the shared temple state.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class TechTempleSaveData : TempleSaveData
{
}
