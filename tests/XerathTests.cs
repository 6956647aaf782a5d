/*
 * Checks the Xerath survivor plug-in by running scripted host commands and reading back what the
 * engine logged. Commands include aim, move, hold, press, wait, level and keys. Each test plays
 * commands through its own Host, then checks state in three ways: the newest matching log line via
 * Line, numbers pulled from that line via Number, and live objects. The live objects are the
 * "Body" state machine, the skill locator's current skill definitions and stocks, and scene
 * objects found by type or name. The log keeps growing within a test, so tests clear it, take the
 * first match, or tie lines together by playing id.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The engine stand-in is one scene per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test plays commands through the same host as the example, on the plug-in as BepInEx loads it.
public class XerathTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for every test, so each test starts with its own
    /// host.
    /// </summary>
    readonly Host host = new Host();

    static string Line(string start)
    {
        // Returns the newest logged line with this prefix, or null when none matches;
        // Assert.NotNull on it only proves the line was logged.
        return Debug.lines.LastOrDefault(l => l.StartsWith(start));
    }

    static float Number(string line, string name)
    {
        // Takes the first occurrence of the name followed by a number, parsed with the invariant
        // culture so the decimal point reads the same in any locale; e.g. "bullet attack damage
        // 44.1 force 850" with "damage" gives 44.1. With no match the group is empty and
        // float.Parse throws.
        return float.Parse(Regex.Match(line, name + @" (-?[\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Commands run strictly in the given order, so an aim must come before the press it
            // applies to.
            host.Run(command);
        }
    }

    CharacterBody Body => host.body.GetComponent<CharacterBody>();
    SkillLocator Skills => host.body.GetComponent<SkillLocator>();
    /// <summary>
    /// Gives the type name of the current state, compared with names such as CharacterMain, Special
    /// and BaseEmote.
    /// </summary>
    string BodyState => EntityStateMachine.FindByCustomName(host.body, "Body").state.GetType().Name;

    [Fact]
    public void LoadRegistersTheSurvivorAndItsParts()
    {
        // Checks with substrings, so any other registration text around these lines does not
        // matter.
        string registered = Host.Load();
        Assert.Contains("survivor XERATH_NAME \"Xerath\" with body XerathBody: max health 100, +35 a level; damage 12, +2.4 a level; move speed 7", registered);
        Assert.Contains("passive \"Ascended Form\"; skills \"Arcanopulse\", \"Eye of Destruction\", \"Shocking Orb\", \"Rite of the Arcane\"", registered);
        Assert.Contains("skin \"Default\"; display model XerathDisplay; master XerathMaster with body XerathBody", registered);
        Assert.Contains("entity states 9, skill definitions 6, skill families 4, effects 6, projectiles 2, sound banks 1", registered);
        Assert.Equal("CharacterMain", BodyState);
    }

    [Fact]
    public void PassiveGivesAQuarterOfDamageAsArmour()
    {
        // Level 5 is four level-ups: damage 12 + 4 × 2.4 = 21.6, health 100 + 4 × 35 = 240, and
        // armour is a quarter of 21.6, i.e. 5.4.
        Play("level 5");
        Assert.Equal(21.6f, Body.damage, 3);
        Assert.Equal(5.4f, Body.armor, 3);
        Assert.Equal(240f, Body.maxHealth, 3);
    }

    [Fact]
    public void BodyWithoutTheHandlerGainsNoArmour()
    {
        // Removes the XerathTPHandler component; stats are only re-derived by RecalculateStats, so
        // the base values and zero armour show that the armour bonus depends on that component.
        Object.DestroyImmediate(host.body.GetComponents<MonoBehaviour>().Single(c => c.GetType().Name == "XerathTPHandler"));
        Body.RecalculateStats();
        Assert.Equal(12f, Body.damage, 3);
        Assert.Equal(0f, Body.armor, 3);
    }

    [Fact]
    public void ArcanopulseChargesThenFires()
    {
        // Holding for 1 s, half of the 2 s charge, puts damage and distance near the midpoints of
        // the quick and full shots below: (24.5 + 64.8) / 2 ≈ 44.6 and (51 + 120) / 2 = 85.5.
        Play("aim 0 0 20", "hold primary 1");
        Vector3 chargeMuzzle = host.body.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild("chargeMuzzle").position;
        Assert.Equal("effect XerathChargeEffect(Clone) at " + chargeMuzzle + " grows over 2 s", Line("effect XerathChargeEffect"));
        Assert.NotNull(Line("sound Play_Xerath_Q_Cast"));
        string loop = Line("sound Play_Xerath_Q_Loop");
        // The loop sound's playing id is read from its post line, so the stop must name that very
        // sound, not any other.
        Assert.Contains("sound stopped playing id " + Number(loop, "playing id"), Debug.lines);
        string bullet = Line("bullet attack");
        Assert.InRange(Number(bullet, "damage"), 43.5f, 45.5f);
        Assert.InRange(Number(bullet, "force"), 840f, 860f);
        Assert.InRange(Number(bullet, "max distance"), 84f, 86f);
        // The tracer ends at the aimed point.
        Assert.Contains("tracer XerathTracerEffect to (0, 0, 20)", bullet);
        Assert.NotNull(Line("sound Play_Xerath_Q_Hit"));
        // eeeee pushes the tracer's beam 5 units along its local z.
        Assert.Equal(5f, Object.FindObjectsOfType<Tracer>().Single().beamObject.transform.localPosition.z, 3);
    }

    [Fact]
    public void ArcanopulseChargeEnds()
    {
        Play("aim 0 0 20", "press primary");
        string quick = Line("bullet attack");
        Assert.InRange(Number(quick, "damage"), 24f, 25f);
        Assert.InRange(Number(quick, "max distance"), 50f, 52f);
        Assert.Contains("tracer XerathTracerEffect ", quick);

        // Clearing the log, then taking the first bullet line, keeps both the quick shot and any
        // later shot during the 3 s hold from being read.
        Debug.lines.Clear();
        Play("hold primary 3");
        string full = Debug.lines.First(l => l.StartsWith("bullet attack"));
        // A full charge gives exact values: 64.8 is 5.4 × the base damage of 12.
        Assert.StartsWith("bullet attack damage 64.8 force 1200 max distance 120 ", full);
        Assert.Contains("tracer XerathTracerEffectBig ", full);
    }

    [Fact]
    public void EyeOfDestructionBlastsTheAimedSpot()
    {
        Play("aim 10 0 20", "hold secondary 0.5");
        Assert.NotNull(Line("sound Play_Xerath_W_Cast"));
        // The cast shows two muzzle flashes.
        Assert.Equal(2, Debug.lines.Count(l => l.StartsWith("effect MuzzleflashMageLightningLargeWithTrail")));
        Assert.Equal("effect XerathBlastImpactEffect at (10, 0, 20) scale 12", Line("effect XerathBlastImpactEffect"));
        Assert.NotNull(Line("sound Play_Xerath_W_Hit"));
        // Radius 12 and damage 60, i.e. 5 × 12, at the aimed point.
        Assert.StartsWith("blast attack at (10, 0, 20) radius 12 damage 60 SlowOnHit falloff SweetSpot filtering NeverHitSelf", Line("blast attack"));
        // The single stock is spent on cast and back after 5 s.
        Assert.Equal(0, Skills.secondary.stock);
        Play("wait 5");
        Assert.Equal(1, Skills.secondary.stock);

        // Another client builds the cast anew from what the caster's client sends, and blasts the same spot.
        System.Type cast = typeof(Xerath.MainPlugin).Assembly.GetType("Xerath.SecondaryCast");
        var sent = (EntityStates.EntityState)System.Activator.CreateInstance(cast);
        cast.GetField("firePosition").SetValue(sent, new Vector3(10, 0, 20));
        var writer = new NetworkWriter();
        sent.OnSerialize(writer);
        var received = (EntityStates.EntityState)System.Activator.CreateInstance(cast);
        // The position written by OnSerialize into a fresh writer is read back into a new
        // instance; the blast at the same spot shows the field survives the round trip.
        received.OnDeserialize(new NetworkReader(writer));
        EntityStateMachine.FindByCustomName(host.body, "Slide").SetNextState(received);
        Play("wait 0.5");
        Assert.Equal("effect XerathBlastImpactEffect at (10, 0, 20) scale 12", Line("effect XerathBlastImpactEffect"));
        Assert.StartsWith("blast attack at (10, 0, 20) ", Line("blast attack"));
    }

    [Fact]
    public void EyeOfDestructionWithNoAimPointBlastsAtTheFeet()
    {
        // Aiming upward hits nothing. Moving first keeps the feet off the origin, so the blast at
        // the feet can be told apart from a zero vector.
        Play("move 1 0 1", "aim 0 100 10", "press secondary");
        Vector3 feet = Body.footPosition;
        Assert.NotEqual(Vector3.zero, feet);
        Assert.StartsWith("blast attack at " + feet + " radius 12", Line("blast attack"));
    }

    [Fact]
    public void ShockingOrbMarksWhereItLands()
    {
        Play("aim 0 0 30", "press utility");
        // From muzzle height 2.4 toward (0, 0, 30) the direction is (0, -2.4, 30) normalised,
        // about (0, -0.08, 1); damage 48 is 4 × 12.
        Assert.StartsWith("projectile XerathTPProjectile from (0, 2.4, 0) toward (0, -0.08, 1) damage 48", Line("projectile"));
        Assert.NotNull(Line("sound Play_Xerath_E_Mis"));
        Play("wait 1");
        string blast = Line("blast attack");
        Assert.InRange(Number(blast, "radius"), 1f, 10f);
        Assert.Contains("damage 48 Stun1s", blast);
        Assert.NotNull(Line("effect XerathTPProjectileHitEffect"));
        Assert.NotNull(Line("sound Play_Xerath_E_Hit"));
        // A marker is left near the landing point, and the utility skill swaps to a recast with
        // one stock.
        Transform marker = Object.FindObjectsOfType<Transform>().Single(t => t.name == "TPLocEffect(Clone)");
        Assert.InRange((marker.position - new Vector3(0, 0, 30)).magnitude, 0f, 1.5f);
        Assert.Equal("XERATH_UTILTP", Skills.utility.skillDef.skillNameToken);
        Assert.Equal(1, Skills.utility.stock);
    }

    [Fact]
    public void RematerializeTeleportsToTheMark()
    {
        // The recast moves the feet to the marker, removes the marker and restores the first skill
        // with no stock.
        Play("aim 0 0 30", "press utility", "wait 1", "press utility");
        Assert.InRange((Body.footPosition - new Vector3(0, 0, 30)).magnitude, 0f, 1.5f);
        Assert.NotNull(Line("effect XerathTPEffect"));
        Assert.NotNull(Line("sound Play_Xerath_R_Cast2"));
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "TPLocEffect(Clone)");
        Assert.Equal("XERATH_UTIL", Skills.utility.skillDef.skillNameToken);
        Assert.Equal(0, Skills.utility.stock);
    }

    [Fact]
    public void RematerializeExpiresAndNeedsALanding()
    {
        // Waiting 3 s after landing without a recast also restores the skill and removes the
        // marker.
        Play("aim 0 0 30", "press utility", "wait 1", "wait 3");
        Assert.Equal("XERATH_UTIL", Skills.utility.skillDef.skillNameToken);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "TPLocEffect(Clone)");

        // Waiting 5 s recharges the utility stock. Aiming upward, the projectile ends at its
        // lifetime without landing, so no recast is offered.
        Play("aim 0 100 10", "wait 5", "press utility", "wait 4");
        Assert.StartsWith("projectile XerathTPProjectile(Clone) ends at its lifetime", Line("projectile"));
        Assert.Equal("XERATH_UTIL", Skills.utility.skillDef.skillNameToken);
    }

    [Fact]
    public void RiteOfTheArcaneChannelsWithTheBarrage()
    {
        // Channelling swaps the primary to a six-stock barrage and adds a camera override and a
        // curve line ending at the aimed point.
        Play("press special", "aim 20 0 40");
        Assert.Equal("Special", BodyState);
        Assert.Equal("XERATH_M1OVER", Skills.primary.skillDef.skillNameToken);
        Assert.Equal(6, Skills.primary.stock);
        Assert.StartsWith("camera override 1 added: pivot offset 111", Line("camera override"));
        Assert.Equal(new Vector3(20, 0, 40), Object.FindObjectsOfType<BezierCurveLine>().Single().endTransform.position);
    }

    [Fact]
    public void ArcaneBarrageStrikesTheAimedSpot()
    {
        // One barrage shot blasts the aimed spot with radius 20 and damage 96, i.e. 8 × 12, and
        // spends one of six stocks.
        Play("press special", "aim 20 0 40", "press primary", "wait 3");
        Assert.StartsWith("projectile XerathUltProjectile from (0, 2.4, 0)", Line("projectile"));
        Assert.NotNull(Line("sound Play_Xerath_R_Mis"));
        Assert.StartsWith("blast attack at (20, 0, 40) radius 20 damage 96 Generic falloff None filtering NeverHitSelf", Line("blast attack"));
        Assert.Equal("effect XerathUltProjectileHitEffect at (20, 0, 40) scale 20", Line("effect XerathUltProjectileHitEffect"));
        Assert.NotNull(Line("sound Play_Xerath_R_Hit"));
        Assert.Equal(5, Skills.primary.stock);
    }

    [Fact]
    public void ChannelEndsWhenTheStockIsSpentOrTimeRunsOut()
    {
        Play("press special", "aim 20 0 40");
        // Six presses spend the whole barrage stock, which ends the channel.
        for (int i = 0; i < 6; i++)
        {
            Play("press primary");
        }
        Play("wait 0.1");
        AssertChannelOver();

        // Waiting 8 s lets the special recharge; the channel is still running after 8.5 s but over
        // after 9.5 s.
        Play("wait 8", "press special", "wait 8.5");
        Assert.Equal("Special", BodyState);
        Play("wait 1");
        AssertChannelOver();
    }

    /// <summary>
    /// Shared end-of-channel check: back in CharacterMain, primary restored, camera override
    /// removed and the curve line gone.
    /// </summary>
    void AssertChannelOver()
    {
        Assert.Equal("CharacterMain", BodyState);
        Assert.Equal("XERATH_M1", Skills.primary.skillDef.skillNameToken);
        Assert.Matches(@"camera override \d+ removed", Line("camera override"));
        Assert.Empty(Object.FindObjectsOfType<BezierCurveLine>());
    }

    [Fact]
    public void EmoteDancesUntilTheBodyMoves()
    {
        // Holding both keys together for 0.1 s starts the emote.
        Play("keys LeftControl Alpha3 0.1");
        Assert.Equal("BaseEmote", BodyState);
        Assert.Equal("animation Dance on FullBody, Override", Line("animation"));
        string music = Line("sound Play_Xerath_Music");
        // Standing still for 2 s keeps dancing; the move that follows ends it, stops the music by
        // its playing id and fires DanceOver.
        Play("wait 2");
        Assert.Equal("BaseEmote", BodyState);
        Play("move 1 0 0.2");
        Assert.Equal("CharacterMain", BodyState);
        Assert.Contains("sound stopped playing id " + Number(music, "playing id"), Debug.lines);
        Assert.Equal("animator trigger DanceOver", Line("animator trigger"));
    }

    [Fact]
    public void EmoteNeedsBothKeysAndASecondBeforeMoving()
    {
        // Pressing the keys one after another does not start the emote.
        Play("keys LeftControl 0.1", "keys Alpha3 0.1");
        Assert.Equal("CharacterMain", BodyState);
        // Moving right after the emote starts does not end it; movement only ends it after some
        // time has passed.
        Play("keys LeftControl Alpha3 0.1", "move 1 0 0.2");
        Assert.Equal("BaseEmote", BodyState);
    }
}
