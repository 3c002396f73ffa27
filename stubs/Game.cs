// Stand-in for the game the plug-in is loaded into: only the members that the plug-in, the example
// and the tests use. The methods the plug-in patches do nothing of their own here.
using System.Runtime.CompilerServices;
using Agents;
using GameData;
using Player;
using UnityEngine;

namespace LevelGeneration
{
    public enum LG_LayerType { MainLayer, SecondaryLayer, ThirdLayer }
}

namespace Agents
{
    public class Agent
    {
        public Vector3 Position;
    }
}

namespace Player
{
    public class PlayerAgent : Agent
    {
        public Component FPItemHolder = new();
        public PlayerDamage Damage = new();
        public PlayerSound Sound = new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReceiveModification(EV_ModificationData data) { }
    }

    public class PlayerDamage
    {
        public float Health = 100f;

        public void NoAirDamage(float amount) => Health = Math.Max(0f, Health - amount);
    }

    public class PlayerSound
    {
        public List<uint> Posted = [];

        /// <summary>
        /// Only records the event id; the position is ignored and nothing is played, where the game
        /// would post the sound.
        /// </summary>
        public void Post(uint eventId, Vector3 position) => Posted.Add(eventId);
    }

    public struct EV_ModificationData
    {
        public float infection;
    }
}

namespace Gear
{
    public class BulletWeapon : Component
    {
        public string ArchetypeName;
        public int m_clip;
    }

    public class Shotgun : Component
    {
        public string ArchetypeName;
        public int m_clip;
    }
}

namespace GameData
{
    public class Expedition
    {
        public uint LevelLayoutData;
    }
}

namespace AK
{
    public static class EVENTS
    {
        public const uint STICKYMINEEXPLODE = 1, SCOUT_DEATH_SCREAM = 2, DISTANT_ROAR_TANK = 3;
    }
}

public class PlayerManager
{
    public static PlayerManager Current = new();
    public PlayerAgent m_localPlayerAgentInLevel = new();

    public static PlayerAgent GetLocalPlayerAgent() => Current.m_localPlayerAgentInLevel;
}

public static class PlayerBackpackManager
{
    public static Backpack LocalBackpack = new();
}

public class Backpack
{
    public AmmoStorage AmmoStorage = new();
}

public class AmmoStorage
{
    public Ammo StandardAmmo = new(), SpecialAmmo = new(), ClassAmmo = new();
}

public class Ammo
{
    public float AmmoInPack;
}

public class RundownManager
{
    public static RundownManager Current = new();
    public Expedition m_activeExpedition = new();
}

public enum eGameStateName { InLevel, AfterLevel }

public static class GameStateManager
{
    public static eGameStateName CurrentStateName;

    public static void ChangeState(eGameStateName state) => CurrentStateName = state;
}

public static class GuiManager
{
    public static PlayerGuiLayer PlayerLayer = new();
}

public class PlayerGuiLayer
{
    public PUI_ObjectiveTimer m_objectiveTimer = new();
}

// Keeps what it was given, for the host to read.
public class PUI_ObjectiveTimer
{
    public bool Visible;
    public string Title;
    public float TimeLeft, TotalTime;
    public Color Color;

    public void SetVisible(bool visible) => Visible = visible;
    public void UpdateTimerTitle(string title) => Title = title;
    public void UpdateTimerText(float timeLeft, float totalTime, Color color) => (TimeLeft, TotalTime, Color) = (timeLeft, totalTime, color);
}

public static class EnvironmentStateManager
{
    // The last fog transition asked for; 0 before any.
    public static uint Fog;

    /// <summary>
    /// Sets the fog at once; the duration is ignored.
    /// </summary>
    public static void AttemptStartFogTransition(uint fog, float duration) => Fog = fog;
}

public class WardenObjectiveManager
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLocalPlayerStartExpedition() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFromInLevel() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLocalPlayerSolvedObjectiveItem(LevelGeneration.LG_LayerType layer) { }
}
