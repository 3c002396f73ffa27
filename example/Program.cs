// Does the host's part: loads the plug-in as the mod loader would, then plays game events, one a
// line from standard input, through the stand-in game and prints a status line after each.
using Gear;
using LevelGeneration;
using Player;
using UnityEngine;

// Builds the local player with a rifle and a shotgun under its item holder, loads the plug-in,
// then turns each input line into one event named by its first word. Events write the stubs'
// statics or call the objective manager's hooks, which the plug-in patches, so the status line
// shows what the plug-in changed. An unknown event prints a notice and skips the status line.
var player = PlayerManager.GetLocalPlayerAgent();
var rifle = new BulletWeapon { ArchetypeName = "Rifle", m_clip = 30 };
var shotgun = new Shotgun { ArchetypeName = "Shotgun", m_clip = 8 };
player.FPItemHolder.Children.AddRange([rifle, shotgun]);

new Zenvevel.Ordnance.BasePlugin().Load();

var objectives = new WardenObjectiveManager();
var ammo = PlayerBackpackManager.LocalBackpack.AmmoStorage;
var timer = GuiManager.PlayerLayer.m_objectiveTimer;
while (Console.ReadLine() is string line)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // The argument is the last word, so "time 1901" gives "1901"; a one-word line makes it the
    // event name itself, which the events that parse it cannot parse.
    var arg = words[^1];
    switch (words[0])
    {
        case "start":
            (ammo.StandardAmmo.AmmoInPack, ammo.SpecialAmmo.AmmoInPack, ammo.ClassAmmo.AmmoInPack) = (300, 100, 50);
            (rifle.m_clip, shotgun.m_clip, player.Damage.Health) = (30, 8, 100);
            RundownManager.Current.m_activeExpedition.LevelLayoutData = uint.Parse(arg);
            GameStateManager.ChangeState(eGameStateName.InLevel);
            objectives.OnLocalPlayerStartExpedition();
            break;
        case "time":
            Time.time = float.Parse(arg);
            objectives.UpdateFromInLevel();
            break;
        case "solve":
            objectives.OnLocalPlayerSolvedObjectiveItem(Enum.Parse<LG_LayerType>(arg));
            break;
        case "infect":
            player.ReceiveModification(new EV_ModificationData { infection = float.Parse(arg) });
            break;
        case "state":
            GameStateManager.ChangeState(Enum.Parse<eGameStateName>(arg));
            break;
        default:
            Console.WriteLine($"unknown event: {line}");
            continue;
    }
    Console.WriteLine($"> t={Time.time} state={GameStateManager.CurrentStateName} health={player.Damage.Health}"
        + $" clips={rifle.m_clip}/{shotgun.m_clip}"
        + $" pack={ammo.StandardAmmo.AmmoInPack}/{ammo.SpecialAmmo.AmmoInPack}/{ammo.ClassAmmo.AmmoInPack}"
        + $" fog={EnvironmentStateManager.Fog} sounds={player.Sound.Posted.Count}"
        + (timer.Visible ? $" timer=\"{timer.Title}\" {timer.TimeLeft:0}/{timer.TotalTime:0}" : ""));
}
