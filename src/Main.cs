/*
 * Harmony patches on the game's objective manager and player agent keep a few static values per
 * level, chosen by the level layout ID that is read when an expedition starts. The per-frame
 * objective update hook runs fog and bomb logic for that ID, and the objective-solved hook arms or
 * cancels those timers. Player modification events read the shared fog flag to deal damage. Every
 * timer uses 0 to mean "not armed" and is compared against Unity's Time.time.
 */
using BepInEx.IL2CPP;
using HarmonyLib;
using BepInEx;
using LevelGeneration;
using Player;
using UnityEngine;
using System;
using System.Reflection;
using Agents;
using Gear;
using GameData;

namespace Zenvevel.Ordnance
{
    [BepInPlugin("com.Zenvevel.CollabDown_Core", "Zenvevel.CollabDown_Core", "1.0.0")]
    public class BasePlugin : BepInEx.IL2CPP.BasePlugin //Inherit the base plugin class
    {
        /// <summary>
        /// Both patch sets are registered under one Harmony ID, separate from the plugin GUID
        /// above.
        /// </summary>
        public override void Load()
        {
            var idPlugin = "com.Zenvevel.Ordnance";
            Patch_WardenObjectiveManager.Inject(idPlugin);
            Patch_PlayerAgent.Inject(idPlugin);
        }
    }

    class Patch_PlayerAgent
    {
        public static void Inject(string id) //Call all methods to do Patches
        {
            Harmony harmony = new Harmony(id);

            Type type = typeof(PlayerAgent);
            Type pThis = typeof(Patch_PlayerAgent); //This is my Class name

            harmony.Patch(type.GetMethod("ReceiveModification"), postfix: new HarmonyMethod(pThis, "ReceiveModification")); //Patch modification handling of PlayerAgent
        }
        /// <summary>
        /// Postfix on PlayerAgent.ReceiveModification, so it runs after the game has applied the
        /// modification. The damage goes to the local player agent, not to __instance.
        /// </summary>
        public static void ReceiveModification(PlayerAgent __instance, EV_ModificationData data)
        {
            // Only positive infection counts, and only once the fog timer has set FogDamageFlag,
            // so each infection tick in that state costs 1 damage.
            if (data.infection > 0 && Patch_WardenObjectiveManager.FogDamageFlag) //If adding infection and in zone, do damage
            {
                PlayerManager.GetLocalPlayerAgent().Damage.NoAirDamage(1f);
            }
        }
    }

    /// <summary>
    /// Static properties hold the state shared by all three hooks. They are public to read but set
    /// only here.
    /// </summary>
    class Patch_WardenObjectiveManager
    {
        public static float BombTimer { get; private set; }
        public static float FailTimer { get; private set; }
        public static float FogTimer { get; private set; }
        public static bool FogDamageFlag { get; private set; }
        public static uint LevelID { get; private set; }

        public static void Inject(string id) // Main inject, always runs
        {
            Harmony harmony = new Harmony(id);

            Type type = typeof(WardenObjectiveManager);
            Type pThis = typeof(Patch_WardenObjectiveManager); //This is the class name

            // The hooks are void prefixes, so the game's own methods still run after them.
            harmony.Patch(type.GetMethod("OnLocalPlayerStartExpedition"), prefix: new HarmonyMethod(pThis.GetMethod("OnLocalPlayerStartExpedition"))); //Get LevelID
            harmony.Patch(type.GetMethod("UpdateFromInLevel"), prefix: new HarmonyMethod(pThis.GetMethod("UpdateFromInLevel"))); //Custom HUD
            harmony.Patch(type.GetMethod("OnLocalPlayerSolvedObjectiveItem"), postfix: new HarmonyMethod(pThis.GetMethod("OnLocalPlayerSolvedObjectiveItem"))); // custom extract
        }
        public static void OnLocalPlayerStartExpedition(WardenObjectiveManager __instance) //Get level ID
        {
            // The layout ID chooses the special behaviour. IDs 200, 666 and 3000 have cases here,
            // and any other ID changes nothing.
            LevelID = RundownManager.Current.m_activeExpedition.LevelLayoutData;
            Debug.Log($"{LevelID}");

            PlayerAgent localPlayer = PlayerManager.Current.m_localPlayerAgentInLevel; //Grab weapons for later
            // The true argument includes inactive children, so weapons that are not currently
            // wielded are also found.
            var weaponlist = localPlayer.FPItemHolder.GetComponentsInChildren<BulletWeapon>(true);
            var shotgunlist = localPlayer.FPItemHolder.GetComponentsInChildren<Shotgun>(true);

            switch (LevelID)
            {
                case 200: //Zero ammo
                    Debug.Log("Clearing backpack ammo");
                    // Level 200 starts with empty standard, special and class reserves as well as
                    // empty magazines.
                    PlayerBackpackManager.LocalBackpack.AmmoStorage.StandardAmmo.AmmoInPack = 0;
                    PlayerBackpackManager.LocalBackpack.AmmoStorage.SpecialAmmo.AmmoInPack = 0;
                    PlayerBackpackManager.LocalBackpack.AmmoStorage.ClassAmmo.AmmoInPack = 0;

                    Debug.Log("Zero all bulletweapon clips");
                    foreach (var weapon in weaponlist)
                    {
                        Debug.LogWarning($"Emptying Weapon {weaponlist.Count}: {weapon.ArchetypeName}");
                        weapon.m_clip = 0;
                    }

                    Debug.Log("Zero all shotgun clips");
                    foreach (var weapon in shotgunlist)
                    {
                        Debug.LogWarning($"Emptying shotgun {shotgunlist.Count}: {weapon.ArchetypeName}");
                        weapon.m_clip = 0;
                    }
                    break;
                case 666: //Fog initialization
                    Debug.Log("Initializing the fog timer");
                    // Resets the timer only. Fog is armed later by the secondary-layer objective.
                    FogTimer = 0f;
                    break;
                case 3000: //Bomb timer initialization
                    Debug.Log("Setting the bomb timer");
                    FailTimer = 0f;
                    // The countdown lasts 30 minutes. For example, starting at Time.time 100 gives
                    // BombTimer 1900.
                    BombTimer = Time.time + 1800f;
                    Debug.Log($"{BombTimer}");
                    break;
                default:
                    break;
            }
        }

        public static void UpdateFromInLevel(WardenObjectiveManager __instance) //Custom HUD text
        {
            // Outside the InLevel state, all state is cleared every update, so nothing carries
            // over into the next expedition.
            if (GameStateManager.CurrentStateName != eGameStateName.InLevel) //Stupid object reset code
            {
                BombTimer = 0f;
                FailTimer = 0f;
                FogTimer = 0f;
                FogDamageFlag = false;
                LevelID = 0;
            }
            switch (LevelID)
            {
                case 666: //Fog trigger timer
                    // The nonzero check skips an unarmed timer. Zeroing the timer afterwards makes
                    // the flag switch on only once.
                    if (FogTimer != 0f && Time.time > FogTimer)
                    {
                        Debug.LogWarning("Fog damage enabled");
                        FogDamageFlag = true;
                        FogTimer = 0f;
                    }
                    break;
                case 3000: //Bomb mechanics
                    // FailTimer is set only after the explosion. Once its 5 seconds pass, the game
                    // moves to AfterLevel.
                    if (Time.time > FailTimer && FailTimer != 0f)
                    {
                        GameStateManager.ChangeState(eGameStateName.AfterLevel);
                    }

                    PUI_ObjectiveTimer objectiveTimer = GuiManager.PlayerLayer.m_objectiveTimer;
                    // A zero BombTimer means defused, exploded or not started, so the HUD timer is
                    // hidden.
                    if (BombTimer == 0f)
                    {
                        objectiveTimer.SetVisible(false);
                        break;
                    }

                    float secondsLeft = BombTimer - Time.time;

                    objectiveTimer.SetVisible(true);
                    objectiveTimer.UpdateTimerTitle("<color=#FF3300>SELF DESTRUCT SEQUENCE</color>");
                    // The 1800 passed here matches the countdown length set at expedition start.
                    objectiveTimer.UpdateTimerText(secondsLeft, 1800f, new Color(1f, 0.2f, 0f));

                    // While time remains, the update only refreshes the HUD. The code below runs
                    // on the first update past BombTimer.
                    if (Time.time < BombTimer)
                    {
                        break;
                    }

                    Debug.Log($"Timer ({Time.time}) has exceeded the BombTimer {BombTimer} - your ded lol");
                    EnvironmentStateManager.AttemptStartFogTransition(3u, 1.5f); //Post-Boom lighting
                    PlayerAgent localPlayer = PlayerManager.GetLocalPlayerAgent();
                    localPlayer.Sound.Post(AK.EVENTS.STICKYMINEEXPLODE, localPlayer.Position); //Explosion sound(s)
                    localPlayer.Sound.Post(AK.EVENTS.SCOUT_DEATH_SCREAM, localPlayer.Position);
                    localPlayer.Sound.Post(AK.EVENTS.DISTANT_ROAR_TANK, localPlayer.Position);
                    // The very large NoAirDamage value is meant to kill the local player outright.
                    localPlayer.Damage.NoAirDamage(100000f); //Kill
                    // In the example above, an explosion at 1900 gives FailTimer 1905. Clearing
                    // BombTimer stops the explosion from repeating and hides the HUD timer on the
                    // next update.
                    FailTimer = Time.time + 5f;
                    BombTimer = 0f;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Postfix, so it runs after the game has handled the solved objective. The layer decides
        /// which level's timer reacts.
        /// </summary>
        public static void OnLocalPlayerSolvedObjectiveItem(WardenObjectiveManager __instance, LG_LayerType layer) //Custom extract
        {
            switch (LevelID)
            {
                case 666: //Fog
                    if (layer != LG_LayerType.SecondaryLayer) //Ignore if not secondary
                    {
                        break;
                    }
                    // Fog damage begins 27 seconds after the secondary objective is solved.
                    FogTimer = Time.time + 27f; //Start the timer only after solving second objective
                    break;
                case 3000: //Bomb
                    if (layer != LG_LayerType.MainLayer) //Ignore if not main
                    {
                        break;
                    }
                    Debug.LogWarning("Bomb has been defused");
                    // Clearing both timers hides the HUD and stops any pending fail transition.
                    BombTimer = 0f;
                    FailTimer = 0f;
                    break;
                default:
                    break;
            }
        }
    }
}
