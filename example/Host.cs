// The host's part, as the game and BepInEx's chainloader would do it: loads the plug-in, lays a floor, spawns the
// survivor from its registered prefab and plays commands frame by frame. Program.cs and the tests drive it.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using R2API;
using RoR2;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Each Host drives one freshly spawned body, while the static registrations string is shared, so
/// constructing several hosts loads the plug-in only once but empties the scene and respawns the
/// survivor every time.
/// </summary>
public class Host
{
    const string Usage = "commands: aim X Y Z, hold SKILL SECONDS, press SKILL, keys KEY... SECONDS, move X Z SECONDS, wait SECONDS, level N (SKILL: primary, secondary, utility, special)";
    /// <summary>
    /// The order matches held's indices and the bank's skill1 to skill4; a name not in the list
    /// gives index -1, so held[-1] throws IndexOutOfRangeException, which Run reports as an
    /// unplayable command.
    /// </summary>
    static readonly string[] Slots = { "primary", "secondary", "utility", "special" };
    /// <summary>
    /// Null until the first Load; after that it holds the cached description that later calls
    /// return.
    /// </summary>
    static string registrations;
    public readonly GameObject body;
    readonly bool[] held = new bool[4];
    Vector3 move;
    /// <summary>
    /// Null until the first aim command; once set, Frames turns the aim toward this point from the
    /// current aim origin on every frame, so the aim keeps tracking the point as the body moves.
    /// </summary>
    Vector3? aimPoint;

    /// <summary>
    /// Loads the plug-in once per process as BepInEx does, each BaseUnityPlugin type with BepInPlugin on a new
    /// scene object, and returns what it registered.
    /// </summary>
    public static string Load()
    {
        if (registrations == null)
        {
            // The invariant culture makes float.Parse and the printed numbers use a dot on any
            // machine, so "1.5" reads as 1.5 everywhere.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            foreach (Type type in Assembly.Load("Xerath").GetTypes())
            {
                if (typeof(BaseUnityPlugin).IsAssignableFrom(type) && type.GetCustomAttribute<BepInPlugin>() != null)
                {
                    new GameObject(type.Name).AddComponent(type);
                }
            }
            // Plug-ins load within a frame, whose end carries out their destroys.
            Engine.RunFrames(1);
            // Describe reads the content registries, so it has to run after the plug-ins have had
            // their frame.
            registrations = Describe();
        }
        return registrations;
    }

    static string Describe()
    {
        // Only the first registered survivor and master are described; if the plug-in registered
        // none, the index throws.
        SurvivorDef survivor = ContentAddition.survivors[0];
        CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
        SkillLocator skills = body.GetComponent<SkillLocator>();
        SkinDef skin = body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins[0];
        GameObject master = ContentAddition.masters[0];
        var names = new[] { skills.primary, skills.secondary, skills.utility, skills.special }.Select(s => '"' + Language.GetString(s.skillFamily.variants[0].skillDef.skillNameToken) + '"');
        return string.Join("\n",
            $"survivor {survivor.cachedName} \"{Language.GetString(survivor.cachedName)}\" with body {body.name}: max health {body.baseMaxHealth}, +{body.levelMaxHealth} a level; damage {body.baseDamage}, +{body.levelDamage} a level; move speed {body.baseMoveSpeed}",
            $"passive \"{Language.GetString(skills.passiveSkill.skillNameToken)}\"; skills {string.Join(", ", names)}",
            $"skin \"{Language.GetString(skin.nameToken)}\"; display model {survivor.displayPrefab.name}; master {master.name} with body {master.GetComponent<CharacterMaster>().bodyPrefab.name}",
            $"registered: entity states {ContentAddition.entityStates.Count}, skill definitions {ContentAddition.skillDefs.Count}, skill families {ContentAddition.skillFamilies.Count}, "
                + $"effects {ContentAddition.effects.Count}, projectiles {ContentAddition.projectiles.Count}, sound banks {SoundAPI.SoundBanks.banks.Count}");
    }

    /// <summary>
    /// A new session on an emptied scene: a floor whose top is y = 0 and the survivor standing on it.
    /// </summary>
    public Host()
    {
        // Load comes first so the registries hold the body prefab before it is instantiated.
        Load();
        // Every root object except the plug-in objects is destroyed, and children go with their
        // roots; the frame run below carries out the destroys before the first command.
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null && !t.GetComponent<BaseUnityPlugin>())
            {
                Object.Destroy(t.gameObject);
            }
        }
        Input.heldKeys.Clear();
        // The world layer lets raycasts against LayerIndex.world.mask (grounding and aim) hit the
        // floor; a box 1 high centred at y = -0.5 has its top at y = 0.
        var floor = new GameObject("Floor") { layer = LayerIndex.world.intVal };
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
        body = Object.Instantiate(ContentAddition.survivors[0].bodyPrefab);
        // The position minus footPosition is the offset from the feet to the root, whatever the
        // prefab's position, so the feet land on y = 0; with a capsule 2 high the root ends at (0,
        // 1, 0).
        body.transform.position = body.transform.position - body.GetComponent<CharacterBody>().footPosition;
        // One frame lets the new body start, so its machines enter their main states and its stats
        // are computed before the first status.
        Engine.RunFrames(1);
        Debug.lines.Clear();
    }

    /// <summary>
    /// Plays one command, then prints the status; a command it does not know prints an error line.
    /// </summary>
    public void Run(string line)
    {
        // Empty entries are dropped so repeated spaces don't count as words; a blank line prints
        // nothing, not even a status.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        try
        {
            Play(words);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine($"error: cannot play \"{line}\"; {Usage}");
            return;
        }
        Console.WriteLine(Status());
    }

    void Play(string[] words)
    {
        switch (words[0])
        {
            case "aim":
                aimPoint = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                Frames(1);
                break;
            case "hold":
            case "press":
                // A press holds the button for exactly one frame; a hold lasts seconds times 60
                // frames, as counted by Count.
                int slot = Array.IndexOf(Slots, words[1]), frames = words[0] == "press" ? 1 : Count(words[2]);
                held[slot] = true;
                Frames(frames);
                held[slot] = false;
                // Released, it plays on until every machine is back in its main state, for at most a second.
                for (int i = 0; i < 60 && (i == 0 || body.GetComponents<EntityStateMachine>().Any(m => m.state.GetType() != (m.mainStateType.stateType ?? typeof(EntityStates.Idle)))); i++)
                {
                    Frames(1);
                }
                break;
            case "keys":
                // Every word between the command and the last is a KeyCode name; Enum.Parse is
                // case-sensitive here, so "a" throws where "A" works.
                foreach (string key in words.Skip(1).SkipLast(1))
                {
                    Input.heldKeys.Add(Enum.Parse<KeyCode>(key));
                }
                Frames(Count(words[^1]));
                Input.heldKeys.Clear();
                break;
            case "move":
                // X and Z go in unchanged as the horizontal move input, not normalized, and the
                // vertical part is zero.
                move = new Vector3(float.Parse(words[1]), 0, float.Parse(words[2]));
                Frames(Count(words[3]));
                move = Vector3.zero;
                break;
            case "wait":
                Frames(Count(words[1]));
                break;
            case "level":
                CharacterBody characterBody = body.GetComponent<CharacterBody>();
                // The level is set directly, fractions included, and the stats are recomputed at
                // once; no frames run, so nothing moves.
                characterBody.level = float.Parse(words[1]);
                characterBody.RecalculateStats();
                break;
            default:
                throw new ArgumentException(words[0]);
        }
    }

    /// <summary>
    /// Seconds become frames at 60 a second, rounded: 0.5 gives 30, 0.01 gives 1 (0.6 rounded),
    /// 0.008 gives 0, and a negative time gives a negative count, for which Frames runs nothing.
    /// </summary>
    static int Count(string seconds)
    {
        return (int)Math.Round(float.Parse(seconds) * 60);
    }

    void Frames(int count)
    {
        InputBankTest bank = body.GetComponent<InputBankTest>();
        for (int i = 0; i < count; i++)
        {
            // Every button is pushed on every frame, so a held button reads down throughout and
            // just pressed only on its first frame.
            bank.skill1.PushState(held[0]);
            bank.skill2.PushState(held[1]);
            bank.skill3.PushState(held[2]);
            bank.skill4.PushState(held[3]);
            bank.moveVector = move;
            if (aimPoint.HasValue)
            {
                bank.aimDirection = (aimPoint.Value - bank.aimOrigin).normalized;
            }
            Engine.RunFrames(1);
        }
    }

    /// <summary>
    /// Position, each machine's state, each slot's skill and stock, and the body's stats.
    /// </summary>
    public string Status()
    {
        CharacterBody b = body.GetComponent<CharacterBody>();
        SkillLocator skills = body.GetComponent<SkillLocator>();
        var slots = new[] { skills.primary, skills.secondary, skills.utility, skills.special };
        // The skill shows its name token as stored, not its translated name; the stats are rounded
        // to two decimals.
        return $"status: position {body.transform.position}; "
            + string.Join(", ", body.GetComponents<EntityStateMachine>().Select(m => m.customName + " " + m.state.GetType().Name)) + "; "
            + string.Join(", ", slots.Select((s, i) => $"{Slots[i]} {s.skillDef.skillNameToken} x{s.stock}")) + "; "
            + $"damage {b.damage:0.##}, armour {b.armor:0.##}, max health {b.maxHealth:0.##}";
    }
}
